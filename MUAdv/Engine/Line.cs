/*
 * Line segment with public start and end points; the parameterless constructor places both at the
 * origin.
 */
using Microsoft.Xna.Framework;

namespace Engine
{
    public class line
    {
        public Vector2 start;
        public Vector2 end;

        public line()
        {
            start = new Vector2(0,0);
            end = new Vector2(0,0);
        }

        public line(Vector2 Ap, Vector2 Bp)
        {
            start = Ap;
            end = Bp;
        }
    }
}
