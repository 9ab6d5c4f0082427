/*
 * The kinds of jewel the game tells apart, one value each.
 */
namespace MUAdv
{
    public enum jewelType
    {
        token,
        diamond,
        rubin,
        bomb
    }
}
