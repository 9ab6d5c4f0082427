/*
 * Shows a loading background for a fixed number of update calls, then starts a single-player
 * level. When the countdown ends it creates a new game screen and switches to it. It passes that
 * screen the hero, level and level name stored through the setters, and then marks itself done.
 * The setters must be called before the countdown ends, or the game screen receives the field
 * defaults.
 */
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace MUAdv.screens
{
    class restartScreen : Engine.screen
    {
        private int heroID;
        private int levelID;
        private string levelName;
        private Texture2D background;
        /// <summary>
        /// Counts update calls, not elapsed time, so the switch happens on the 40th update whatever
        /// the frame rate.
        /// </summary>
        private int timer = 40;

        public restartScreen(ref SpriteBatch sb,ContentManager cm) : base(cm)
        {
            screenName = "restartScreen";
            this.drawAds = false;
        }

        public void setHeroID(int newHeroID)
        {
            this.heroID = newHeroID;
        }

        public void setLevel(int newLevel)
        {
            this.levelID = newLevel;
        }

        public void setLevelName(string newLevelName)
        {
            this.levelName = newLevelName;
        }

        public override void load()
        {
            this.background = content.Load<Texture2D>("backgrounds/loading");
            this.loaded = true;
        }

        public override void draw(GameTime gameTime)
        {
            if (this.background != null)
            {
                // The check above skips drawing once update has cleared the background after
                // handing off to the game screen.
                this.currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);

                this.currentManager.getSpriteBatch().Draw(this.background, Vector2.Zero, Color.White);
                this.currentManager.getSpriteBatch().End();
            }
            base.draw(gameTime);
        }

        public override void update(GameTime gameTime)
        {
            this.timer--;
            // Testing for exactly zero makes the hand-off run once, because later updates push the
            // counter negative.
            if(this.timer == 0)
            {
                this.currentManager.addScreen(new mainGameScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));

                // Each lookup below fetches the screen by name, so the screen added above must
                // register itself as "gameScreen" for the settings to reach it.
                this.currentManager.switchToScreen("gameScreen", drawTransition: true);
                (this.currentManager.getScreen("gameScreen") as mainGameScreen).setMultiplayer(false);
                (this.currentManager.getScreen("gameScreen") as mainGameScreen).setLevel(this.levelID);
                (this.currentManager.getScreen("gameScreen") as mainGameScreen).setHeroID(this.heroID);
                (this.currentManager.getScreen("gameScreen") as mainGameScreen).loadSpecifics();
                (this.currentManager.getScreen("gameScreen") as mainGameScreen).levelName = this.levelName;
                this.setDone(true);
                // Dropping the texture reference makes draw skip the background from now on.
                this.background = null;
            }
        }
    }
}
