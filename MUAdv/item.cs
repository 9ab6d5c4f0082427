namespace MUAdv
{
    /// <summary>
    /// A level's item; the game screen keeps a list of them but places none yet.
    /// </summary>
    class item
    {
    }
}
