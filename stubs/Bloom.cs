// Stands in for the bloom post-process component (BloomPostprocess.BloomComponent): its shaders can't be built
// here, so it draws nothing and the scene goes to the screen as drawn.
using Microsoft.Xna.Framework;

namespace BloomPostprocess
{
    public class BloomComponent : DrawableGameComponent
    {
        public BloomComponent(Game game) : base(game)
        {
        }

        public void BeginDraw()
        {
        }

        public void setBloomIntensity(float intensity)
        {
        }
    }
}
