#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Engine
{
    /// <summary>
    /// Base class for game screens. Subclasses override the virtual hooks. The manager calls the
    /// process methods and reads the flags.
    /// </summary>
    public class screen {
        public screen() { }

        /// <summary>
        /// The content manager is stored for load to use. The parameterless constructor leaves it
        /// null.
        /// </summary>
        public screen(ContentManager cm) { content = cm; }

        public delegate void LeaveScreen (object sender);

        public delegate void EnterScreen (object sender);

        public delegate void ResetScreen (object sender);

        //ENGINE CALLBACKS - BEGIN


        public bool isLoaded() { return loaded; }

        public bool mustExitGame() { return exitGame; }
        
        public bool canDrawAds() { return drawAds; }

        public bool isDone() { return done; }

        public void setDone(bool currentDone) { done = currentDone; }

        public void setCurrentManager(screenManager thisManager) { currentManager = thisManager; }

        public string getName() { return screenName; }

        //Executes on leaving the screen
        public event LeaveScreen Leave;

        //Executes on entering the screen
        public event EnterScreen Enter;

        //Executes after The device is reset
        public event LeaveScreen Reset;

        //Called when drawing happens
        //Only rendering only, don't call any game logic or events
        public virtual void draw (GameTime gameTime) { }

        //Called when loading happens
        public virtual void load () { }

        //Called when unloading happens
        public virtual void unload () { }

        //Called when the screen is fully loaded
        public virtual void init() { }

        //Called when the program performs an update
        public virtual void update(GameTime gameTime) { }

        //Called when the back button is pressed
        public virtual void handleBackButton() { }

        //Called when the device is reset and the render targets need to be recreated
        public virtual void initRendertargets() { }

        public void processLeave() {
            if(Leave != null) Leave(this);
        }

        public void processEnter() {
            if(Enter != null) Enter(this);
        }

        /// <summary>
        /// Render targets are rebuilt before Reset subscribers run, so handlers see the new
        /// targets.
        /// </summary>
        public void processReset() {
            initRendertargets();
            if(Reset != null) Reset(this);
        }

        //ENGINE CALLBACKS - END

        protected ContentManager content;

        protected screenManager currentManager;

        protected bool exitGame = false,
                       loaded = false,
                       done = false;

        /// <summary>
        /// Screens are looked up by this name, so it should be unique within a manager.
        /// </summary>
        protected string screenName = string.Empty;

        /// <summary>
        /// Ads are on unless a subclass clears this flag.
        /// </summary>
        protected bool drawAds = true;
    }
}
