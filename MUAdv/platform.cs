using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Engine;

namespace MUAdv
{
    public enum platformType
    {
        normal = 0,
        highJump = 1,
        higherJump = 2,
        breakable = 3,
        deadly = 4,
        useonce = 5
    }

    public class platform
    {
        public static float initialJump = -25f; //the hero's bounce speed

        Sprite platformSprite;
        platformType pType;
        bool invisible;
        bool movable;
        // The move limits and the distance travelled are kept relative to where the limits were
        // set, so scrolling the sprite carries its range along.
        float minOffset, maxOffset, moveOffset;
        float moveStep = 1.5f;
        int springTimer; //updates left of a pushed spring's squash

        public platform(platformType type, Vector2 newPosition, ref Texture2D platformTex)
        {
            pType = type;
            platformSprite = new Sprite(platformTex, newPosition, 1, 1.0f);
        }

        public Sprite getSprite()
        {
            return platformSprite;
        }

        public Vector2 getPosition()
        {
            return platformSprite.getPosition();
        }

        public platformType getPlatformType()
        {
            return pType;
        }

        public bool isInvisible()
        {
            return invisible;
        }

        public void setInvisible(bool inv)
        {
            invisible = inv;
        }

        public void setAlpha(float newAlpha)
        {
            platformSprite.setAlpha(newAlpha);
        }

        public bool isMovable()
        {
            return movable;
        }

        public void setMovable(bool mov)
        {
            movable = mov;
        }

        /*
         *  Method that sets the X range, in screen coordinates, a movable platform travels
         */
        public void setMoveLimits(float min, float max)
        {
            minOffset = min - platformSprite.getPosition().X;
            maxOffset = max - platformSprite.getPosition().X;
            moveOffset = 0;
        }

        /*
         *  Method that moves a movable platform back and forth, slower in slow motion, and lets a
         *  pushed spring recover
         */
        public void update(GameTime gameTime, float slowMotion)
        {
            if (movable)
            {
                if (moveOffset > maxOffset)
                    moveStep = -1.5f;
                else if (moveOffset < minOffset)
                    moveStep = 1.5f;
                moveOffset += moveStep / slowMotion;
                platformSprite.move(new Vector2(moveStep / slowMotion, 0));
            }
            if (springTimer > 0)
                springTimer--;
        }

        /*
         *  Method called when the hero lands: a spring squashes and springs back over 10 updates
         */
        public void pushSpring()
        {
            if (pType == platformType.highJump || pType == platformType.higherJump)
                springTimer = 10;
        }

        /*
         *  Method that gives the hero's new vertical speed on landing; 0 keeps the current speed
         */
        public float getJumpForce()
        {
            switch (pType)
            {
                case platformType.highJump:
                    return initialJump * 1.5f;
                case platformType.higherJump:
                    return initialJump * 2f;
                case platformType.breakable:
                    // It breaks under the hero, who falls on through.
                    return 0;
                default:
                    return initialJump;
            }
        }

        /*
         *  Method that draws the platform; the game only draws flat (draw3d false)
         */
        public void draw(ref SpriteBatch sprB, bool draw3d)
        {
            platformSprite.draw(ref sprB, new Vector2(1f, 1f - springTimer * 0.03f));
        }
    }
}
