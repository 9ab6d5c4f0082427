using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Engine;

namespace MUAdv
{
    public class jewel
    {
        Sprite jewelSprite;
        jewelType jType; //current jewel's type
        Vector2 position;
        Vector2 velocity;
        float timer;

        public int tag; //for any use in anywhere of the game

        public jewel(jewelType type, Vector2 newPosition, ref Texture2D jewelTex)
        {
            jType = type;
            // The sprite draws from its own position, which update sets from position. Before the
            // first update it stays at the spawn point.
            jewelSprite = new Sprite(jewelTex, newPosition, 8, 1.0f);
            // A looping animation over frames 0 to 7 gives the spin. It is selected at once so the
            // jewel spins from its first update.
            SpriteAnimation animation = new SpriteAnimation("rotate", 0, 7, 100);
            animation.setAnimationType(SpriteAnimation.animationType.loop);
            jewelSprite.addAnimation(animation);
            jewelSprite.setCurrentAnimation("rotate");
            position = newPosition;
            velocity = Vector2.Zero;
            jewelSprite.setFrame(0);
        }

        /*
         *  Method that is used to set the type of the jewel
         */
        public void setJewelType(jewelType pt)
        {
            jType = pt;
        }

        /*
         *  Method that is used to retreive the jewel's type
         */
        public jewelType getJewelType()
        {
            return jType;
        }

        public void setVelocity(Vector2 newVelocity) { velocity = newVelocity; }

        public Vector2 getVelocity() { return velocity; }

        /*
         *  Method that is used to draw the jewel object
         */
        public void draw(ref SpriteBatch sprB)
        {
            jewelSprite.draw(ref sprB);
        }

        /*
         *  Method that is used to set the position of the jewel
         */
        public void setPosition(Vector2 newPosition)
        {
            position = newPosition;
        }

        public Vector2 getPosition()
            {
                return position;
            }

        /*
         *  Method that is used to move the jewel's position by a certain move vector
         */
        public void move(Vector2 moveVector)
        {
            // Like setPosition, this only changes the logical position. The sprite follows on the
            // next update.
            position += moveVector;
        }

        /*
         *  Method that is used to update the state of the jewel
         */
        public void update(GameTime gameTime)
        {
            // The counter advances once per update and drives the bob phase below.
            timer++;
            if (timer == int.MaxValue)
                timer = 0;

            if (velocity == Vector2.Zero)
            {
                // When still, only the sprite bobs: it is drawn up to 10 units above or below
                // position, and position itself is not changed. Cos(timer / 8) repeats about every
                // 50 updates (2π × 8).
                jewelSprite.setPosition(position + new Vector2(0, 10 * (float)Math.Cos(timer / 8)));
            }
            else
            {
                // When moving, the step is one velocity per update call, not scaled by elapsed
                // time, so speed follows the update rate.
                position += velocity;
                jewelSprite.setPosition(position);
            }
            jewelSprite.update(gameTime);
        }

        /*
         *  Method that is used to retreive the jewel's sprite
         */
        public Sprite getSprite()
        {
            return jewelSprite;
        }

    }
}
