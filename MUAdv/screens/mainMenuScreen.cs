/*
 * Builds the menu's three buttons on load, each wired to a handler that adds the chosen screen and
 * switches to it with a leftward slide. On every entry, init rereads the stored settings, shows
 * the ad banner and starts or stops the menu music. Each frame the UI is updated, then drawn over
 * the background and the news line.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Engine;
using UserInterface;

namespace MUAdv.screens
{
    /// <summary>
    /// The hub: Play leads to the saved games, Settings and About to their screens, and Back leaves
    /// the game.
    /// </summary>
    class mainMenuScreen : screen
    {
        UI menuUI;
        Texture2D backgroundTex;

        public mainMenuScreen(ref SpriteBatch sb, ContentManager cm)
            : base(cm)
        {
            screenName = "mainMenu";
        }

        public override void load()
        {
            menuUI = new UI();
            backgroundTex = content.Load<Texture2D>("backgrounds/menu");

            // Each button flies in from above the top edge to its place, as on the about screen.
            addButton("play", "buttons/play", 300, goToSavedGames);
            // Buttons are 120 layout pixels apart, from 300 down to 540.
            addButton("settings", "buttons/settings", 420, goToSettings);
            addButton("about", "buttons/about", 540, goToAbout);

            loaded = true;
        }

        private void addButton(string name, string textureName, float y, UI.control.ClickedEventHandler handler)
        {
            Texture2D btnTex = content.Load<Texture2D>(textureName);
            // The target x centres the texture on the 480-wide layout, so a 200 px button lands at
            // x 140; the start point is just above the top edge, at minus its height.
            menuUI.addControl(name, new UI.UIbutton(new Vector2(240 - btnTex.Width / 2f, y), new Vector2(240 - btnTex.Width / 2f, -btnTex.Height), btnTex, btnTex, Color.White, 1.0f, Vector2.One));
            (menuUI.getControl(name) as UI.UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
            (menuUI.getControl(name) as UI.UIbutton).setPushEffect(0);
            // The handler gets the touch that clicked the button.
            menuUI.getControl(name).Clicked += handler;
        }

        /// <summary>
        /// The settings screen only stores its switches and always returns here, so they are read
        /// again on every entry.
        /// </summary>
        public override void init()
        {
            // Sets the music and SFX switches used just below.
            MonsterUpAdventures.readSettings();
            // The ad banner shows on this screen.
            MonsterUpAdventuresActivity.enableAds();
            // With music off the player stops. With music on, the menu song restarts only if it
            // isn't already the active, playing song, so coming back from another menu screen
            // doesn't restart it. The volume is set from the stored value, 0.5 if none, only when
            // the song is started.
            if (!MonsterUpAdventures.music)
            {
                General.stopPlayingSong();
            }
            else if (MediaPlayer.Queue.ActiveSong != MonsterUpAdventures.menuMusic || MediaPlayer.State != MediaState.Playing)
            {
                General.startPlayingSong(MonsterUpAdventures.menuMusic);
                General.setVolume(gameSettings.GetValueOrDefault<float>("volume", 0.5f, Game.Activity));
            }
            base.init();
        }

        private void switchTo(screen next)
        {
            // Forward moves slide left; the how-to-play screen's Back slides right.
            currentManager.setScreenEffect(screenManager.transition.moveLeft);
            // The screen is added first because the switch finds it by its name.
            currentManager.addScreen(next);
            currentManager.switchToScreen(next.getName(), true);
        }

        private void goToSavedGames(object sender, TouchEventArgs e)
        {
            switchTo(new savedGamesScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
        }

        private void goToSettings(object sender, TouchEventArgs e)
        {
            switchTo(new settingsScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
        }

        private void goToAbout(object sender, TouchEventArgs e)
        {
            switchTo(new aboutScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
        }

        public override void draw(GameTime gameTime)
        {
            currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
            currentManager.getSpriteBatch().Draw(backgroundTex, Vector2.Zero, Color.White);
            // Draws nothing while the news string is empty.
            General.drawNewsString(currentManager.getSpriteBatch(), MonsterUpAdventures.spriteFont, 20f, Color.White);
            currentManager.getSpriteBatch().End();
            // The UI draws after End, with the same layout scale.
            menuUI.draw(currentManager.getSpriteBatch(), MonsterUpAdventures.globalTransformation);
            base.draw(gameTime);
        }

        public override void update(GameTime gameTime)
        {
            menuUI.update();
            base.update(gameTime);
        }

        public override void handleBackButton()
        {
            // Back on the hub ends the game instead of leaving for another screen.
            exitGame = true;
        }
    }
}
