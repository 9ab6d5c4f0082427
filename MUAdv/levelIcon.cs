using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Engine;

namespace MUAdv
{
    class levelIcon
    {
        private Vector2 Position; //position of the level icon on the map
        /// <summary>
        /// New icons are locked unless the constructor says otherwise. The constructor always sets
        /// this from isLocked.
        /// </summary>
        private bool locked = true; //is the level locked?
        public int levelNumber { get; set; } //level number for title
        public string levelName { get; set; } //level name (i.e. "tutorial level" for level 1)
        public string levelDescription { get; set; } //level description for the popup

        public int rubins;
        public int diamonds;
        public int stars; //how many stars are there at the level

        private int ID;

        private bool animate = false;
        private Random rand;
        private float moveY = 0;
        private float Y;

        /// <summary>
        /// These links form a chain of map levels. Either link stays null until it is set, for
        /// example at the ends of the chain.
        /// </summary>
        private levelIcon previousLevel, nextLevel;

        /*
         * Constructor 
         */ 
        public levelIcon(Vector2 initPosition, bool isLocked, int newID, ref Random newRand)
        {
            locked = isLocked;
            Position = initPosition;
            ID = newID;
            rand = newRand;
        }
        
        /*
         * Updates the jumping action using motion equations 
         */ 
        public void update()
        {
            // While idle, each update has about a 1 in 1000 chance to start a hop, so icons hop at
            // random times. The Random is passed in, so all icons can share one generator.
            if (!animate) { if (rand.NextDouble() > .999f) { jump(); } }

            if (animate)
            {
                // Negative Y is upward. Worked numbers: starting at -2 and adding 0.2 per update,
                // Y peaks near -11 around update 10. It first goes above 0 on update 22, at 2.2.
                // The hop then ends and Y, moveY and animate all reset, so each hop starts from
                // rest.
                Y += moveY;
                moveY += .2f;
                if (Y > 0) { animate = false; moveY = 0; Y = 0; } 
            }

        }

        /*
         * The method that animated the level icon to jump 
         */
        public void jump()
        {
            // Calling this during a hop restarts the upward speed from the current height instead
            // of queuing a new hop.
            animate = true;
            moveY = -2f;
        }

        /*
         * returns true if the icon is locked 
         */ 
        public bool isLocked() { return locked; }

        /*
         * Make the icon locked.
         */
        public void lockLevel() { locked = true; }

        /*
         * Unlocks the level icon.
         */
        public void unlockLevel() { locked = false; }

        /*
         * Returns the "position" of the level icon (necessary for the jump animation)
         */
        public Vector2 getPosition() { return Position + new Vector2(0, Y); } 

        /*
         * Called in case the real coordinate of the level icon is needed.
         */ 
        public Vector2 getRealPosition() { return Position; } 

        /*
         * Sets the level icons that points to the next level on the map.
         */
        public void setNext(levelIcon newNext) { nextLevel = newNext; }

        /*
         * Sets the level icons that points to the previous level on the map.
         */
        public void setPrevious(levelIcon newPrevious) { previousLevel = newPrevious; }

        /*
         * gets the next level.
         */
        public levelIcon getNext() { return nextLevel; }

        /*
         * gets the previous level.
         */
        public levelIcon getPrevious() { return previousLevel; }

        /*
         * sets if the level is locked or not.
         */
        public void setLocked(bool newLocked) { locked = newLocked; }

        /*
         * gets the locked status of the level.
         */ 
        public bool getLocked() { return locked; }

        /*
         * gets the ID of the level.
         */
        public int getID() { return ID; }

    }
}
