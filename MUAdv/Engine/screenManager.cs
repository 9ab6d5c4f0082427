/*
 * Keeps an ordered list of screens, tracks which one is current by index and name, and forwards
 * update, draw, back-button and exit/ads queries to it. Switching captures the outgoing screen
 * into an off-screen target, fires Leave and Enter, loads the new screen on first use and inits it
 * each time. While the transition timer is below 1, draw composes the captured old frame and the
 * new screen with a slide or fade; at 1 the current screen draws directly. A shared UI layer is
 * updated and drawn after the screen every frame, and on device reset the render targets are
 * rebuilt at the scaled size.
 */
#region Using Statements
using System.Collections.Generic;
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
    public class screenManager {
        private readonly Microsoft.Xna.Framework.Content.ContentManager content;
        private readonly Game currentGame;
        /// <summary>
        /// The incoming screen renders into this target during slide and none transitions so it can
        /// be positioned as a sprite; fade draws the new screen straight to the backbuffer instead.
        /// </summary>
        private RenderTarget2D currentScreenRT;
        private readonly GraphicsDevice gd;
        private readonly List<screen> screens = new List<screen>();

        /// <summary>
        /// Kept from the latest draw so switchToScreen, which has no GameTime of its own, can
        /// redraw the outgoing screen into lastScreen.
        /// </summary>
        private GameTime lastGameTime;
        /// <summary>
        /// Snapshot of the outgoing screen taken in switchToScreen; it is the frame that slides
        /// away or fades out.
        /// </summary>
        private RenderTarget2D lastScreen;
        /// <summary>
        /// Unscaled size; init multiplies it by the global transformation's scale to size the
        /// render targets.
        /// </summary>
        private readonly int screenSizeX, screenSizeY;
        private readonly SpriteFont sf;
        private SpriteBatch spriteBatch;

        private readonly UserInterface.UI universalUI;
        /// <summary>
        /// -1 means no screen yet; every forwarding method checks this before indexing screens.
        /// </summary>
        private int currentScreen = -1;
        /// <summary>
        /// Lets removeScreen find the current screen again after indices shift.
        /// </summary>
        private string currentScreenName = string.Empty;
        private transition currentTransition = transition.fade;
        /// <summary>
        /// Transition progress from 0 to 1; exactly 1 means no transition is running and draw takes
        /// the plain path.
        /// </summary>
        private float lastScreenTimer = 1.0f;

        public enum transition : int
        {
            none,
            flyUp,
            flyDown,
            fade,
            moveLeft,
            moveRight
        }

        /// <summary>
        /// Creates both targets at the unscaled size; init later replaces them with scaled ones.
        /// The font is loaded here, so the asset must be available when the manager is constructed.
        /// </summary>
        public screenManager (GraphicsDevice graphDev, int scrX, int scrY, SpriteBatch sb, Game newGame, ref ContentManager cm) {
            gd = graphDev;

            spriteBatch = sb;
            lastScreen = new RenderTarget2D(gd, scrX, scrY);
            currentScreenRT = new RenderTarget2D(gd, scrX, scrY);
            screenSizeX = scrX;
            screenSizeY = scrY;

            currentGame = newGame;

            content = cm;

            sf = content.Load<SpriteFont>("fonts/new_small");

            universalUI = new UserInterface.UI();
        }

        public void processReset () {
            // The manager's targets are rebuilt before the screen's own reset handling runs. A
            // current screen is required here, since getCurrentScreen returns null when there is
            // none.
            init();
            getCurrentScreen().processReset();
        }

        /// <summary>
        /// Each dimension is scaled by the matrix diagonal and truncated to int: 800×480 with M11 =
        /// M22 = 1.5 gives 1200×720. The old targets are disposed before they are replaced.
        /// </summary>
        public void init () { lastScreen.Dispose(); currentScreenRT.Dispose(); lastScreen = new RenderTarget2D(gd, (int)(screenSizeX * MUAdv.MonsterUpAdventures.globalTransformation.M11), (int)(screenSizeY * MUAdv.MonsterUpAdventures.globalTransformation.M22));
            currentScreenRT = new RenderTarget2D(gd, (int)(screenSizeX * MUAdv.MonsterUpAdventures.globalTransformation.M11), (int)(screenSizeY * MUAdv.MonsterUpAdventures.globalTransformation.M22)); }

        public void setScreenEffect (transition newTransition) { currentTransition = newTransition; }

        public SpriteBatch getSpriteBatch() { return spriteBatch; }

        public Game getGame() { return currentGame; }

        public GraphicsDevice getGraphicsDevice() { return gd; }

        public void setSpriteBatch (SpriteBatch sb) { spriteBatch = sb; }

        //Adds a screen to the screen list
        public void addScreen (screen screenToAdd) {
            // Duplicates are detected by reference only. Two screens with the same name can both
            // be added, and name lookups then find the first.
            for(int a = 0; a < screens.Count; a++) {
                if(screens[a] == screenToAdd) {
                    return;
                }
            }

            screens.Add(screenToAdd);
            screenToAdd.setCurrentManager(this);
            // The first screen added becomes current with no capture or animation, because
            // switchToScreen captures only when a screen was already current.
            if(currentScreen == -1) { switchToScreen(screenToAdd.getName(), false); }
        }

        //Removes a screen
        public void removeScreen (string screenNameToRemove) {
            // Walks backwards so RemoveAt does not skip the element that slides into the removed
            // slot; every screen with that name is removed.
            for(int a = screens.Count - 1; a >= 0; a--) {
                if(screens[a].getName() == screenNameToRemove) {
                    screens.RemoveAt(a);

                    //Fixes the currentScreen index after a screen is removed, since the screens change position in the list
                    for(int b = 0; b < screens.Count; b++) {
                        // For example, with screens A, B and C and C current at index 2, removing
                        // A leaves C at index 1.
                        if(screens[b].getName() == currentScreenName) {
                            currentScreen = b;
                            break;
                        }
                    }
                }
            }
        }

        //Returns the screenID of a screen
        public int getScreenID (string screenName) {
            // The first index whose name matches, or -1 when none does.
            int toReturn = -1;

            for(int a = 0; a < screens.Count; a++) {
                if(screens[a].getName() == screenName) {
                    toReturn = a;
                    break;
                }
            }

            return toReturn;
        }

        //Gets a screen
        public screen getScreen (string screenName) {
            // Stays null when no screen has that name.
            screen toReturn = null;

            for(int a = 0; a < screens.Count; a++) {
                if(screens[a].getName() == screenName) {
                    toReturn = screens[a];
                    break;
                }
            }

            return toReturn;
        }

        //Switches to a specified screen
        public bool switchToScreen (string screenName, bool removeCurrentScreen = false, bool drawTransition = true) {
            // Saved before the switch so that removeCurrentScreen removes the screen that was
            // left, not the one entered.
            int oldScreen = currentScreen;

            //Sets up transition effects
            if(currentScreen > -1) {
                // The timer is forced to 1 so the draw below takes the plain path and renders the
                // old screen into lastScreen without a transition. It is then set just under 1 to
                // restart the animation. Without drawTransition it stays at 1: no capture, no animation.
                lastScreenTimer = 1.0f;
                if(drawTransition) {
                    gd.SetRenderTarget(lastScreen);
                    draw(lastGameTime);
                    gd.SetRenderTarget(null);
                    lastScreenTimer = 0.01f;
                }
                // Leave fires after the capture, so the snapshot shows the screen as it was before
                // its leave handlers ran.
                screens[currentScreen].processLeave();
            }

            int scrID = -1;

            // currentScreenName is replaced only when the target is found. An unknown name leaves
            // currentScreen at its old index, and the method returns false.
            for(int a = 0; a < screens.Count; a++) {
                if(screens[a].getName() == screenName) {
                    scrID = a;
                    currentScreenName = screenName;
                    break;
                }
            }

            if(scrID > -1) {
                currentScreen = scrID;
                // Enter fires before load and init, so on first entry its handlers run before the
                // screen's content is loaded. load runs only while isLoaded is false, which the
                // screen itself must change; init runs on every switch.
                screens[currentScreen].processEnter();

                if(!screens[currentScreen].isLoaded()) { screens[currentScreen].load(); }

                screens[currentScreen].init();
            }

            // Removal by name reindexes currentScreen through currentScreenName, so the new screen
            // stays current even though its position in the list shifts.
            if(removeCurrentScreen && oldScreen > -1) { removeScreen(screens[oldScreen].getName()); }

            return scrID > -1;
        }

        //gets the currentScreenName
        public string getCurrentScreenName() {
            if(currentScreen > -1) { return screens[currentScreen].getName(); } else { return string.Empty; }
        }

        //Returns the current screen type
        public screen getCurrentScreen() {
            if(currentScreen > -1) return screens[currentScreen];
            else return null;
        }

        //Is the current screen done
        public bool isCurrentScreenDone() {
            if(currentScreen > -1) return screens[currentScreen].isDone();
            else return false;
        }

        //Back button is pressed
        public void handleBackButton() {
            if(currentScreen > -1) screens[currentScreen].handleBackButton();
        }

        //should we exit the game?
        public bool mustExitGame() {
            if(currentScreen > -1) { return screens[currentScreen].mustExitGame(); } else { return false; }
        }

        //should we draw ads?
        public bool canDrawAds() {
            // With no screen, ads are allowed, matching the screen's own default.
            if(currentScreen > -1) { return screens[currentScreen].canDrawAds(); } else { return true; }
        }

        public void status(string text)
        {
        }

        public void status(string text, Texture2D icon)
        {
        }


        public void draw(GameTime gameTime)
        {
            // Stored every frame for switchToScreen's capture of the outgoing screen.
            lastGameTime = gameTime;

            if (currentScreen > -1)
            {
                if (lastScreenTimer < 1.0f)
                {
                    // Advances 0.05 per 35 ms of elapsed time. At 35 ms frames, a transition
                    // started at 0.01 passes 0.99 on the 20th frame, about 0.7 s. At 16 ms frames
                    // each step is about 0.023, so the transition takes about 43 frames.
                    lastScreenTimer += 0.05f * (gameTime.ElapsedGameTime.Milliseconds / 35f);

                    if (lastScreenTimer > 0.99f)
                    {
                        // Snapping to exactly 1 ends the transition, and the next frame falls
                        // through to the direct draw.
                        lastScreenTimer = 1.0f;
                    }

                    // Slides and none need the new frame as a texture to offset it; fade draws the
                    // new frame in place and lays the old snapshot over it.
                    if (currentTransition != transition.fade)
                    {
                        gd.SetRenderTarget(currentScreenRT);
                        screens[currentScreen].draw(gameTime);
                        gd.SetRenderTarget(null);
                    }
                    else
                    {
                        screens[currentScreen].draw(gameTime);
                    }

                    // The game viewport is set before composing, since the offsets below are
                    // computed from its width and height.
                    gd.Viewport = MUAdv.MonsterUpAdventures.gameViewport;
                    spriteBatch.Begin();
                    // The clear comes after Begin but before any sprite is flushed; the fade frame,
                    // drawn directly, is kept.
                    if (currentTransition != transition.fade) gd.Clear(Color.Black);

                    switch (currentTransition)
                    {
                        case transition.none:
                            spriteBatch.Draw(currentScreenRT, Vector2.Zero, Color.White);
                            break;
                        case transition.flyUp:
                            // The old frame moves from y = 0 up to -height while the new one
                            // follows one height below it. With height 720 and timer 0.5, the old
                            // frame is at -360 and the new one at 360.
                            spriteBatch.Draw(lastScreen, new Vector2(0.0f, -lastScreenTimer * gd.Viewport.Height), Color.White);

                            spriteBatch.Draw(currentScreenRT, new Vector2(0.0f, ((-lastScreenTimer * gd.Viewport.Height) + gd.Viewport.Height)), Color.White);
                            break;
                        case transition.flyDown:
                            // Mirror of flyUp: the old frame moves down and the new one enters
                            // from above.
                            spriteBatch.Draw(lastScreen, new Vector2(0.0f, lastScreenTimer * gd.Viewport.Height), Color.White);
                            spriteBatch.Draw(currentScreenRT, new Vector2(0.0f, (lastScreenTimer * gd.Viewport.Height) - gd.Viewport.Height), Color.White);
                            break;
                        case transition.moveLeft:
                            // Horizontal counterpart of flyUp, using width: the old frame leaves
                            // to the left and the new one enters from the right.
                            spriteBatch.Draw(lastScreen, new Vector2(-lastScreenTimer * gd.Viewport.Width, 0.0f), Color.White);

                            spriteBatch.Draw(currentScreenRT, new Vector2(((-lastScreenTimer * gd.Viewport.Width) + gd.Viewport.Width), 0.0f), Color.White);
                            break;
                        case transition.moveRight:
                            spriteBatch.Draw(lastScreen, new Vector2(lastScreenTimer * gd.Viewport.Width, 0.0f), Color.White);
                            spriteBatch.Draw(currentScreenRT, new Vector2((lastScreenTimer * gd.Viewport.Width) - gd.Viewport.Width, 0.0f), Color.White);
                            break;
                        case transition.fade:
                            // Only the old snapshot is drawn, tinted by 1 - timer: at 0.25 it is
                            // at 75% opacity over the new screen already drawn beneath.
                            spriteBatch.Draw(lastScreen, Vector2.Zero, Color.White * (1.0f - lastScreenTimer));
                            break;
                    }

                    spriteBatch.End();
                }
                else
                {
                    screens[currentScreen].draw(gameTime);
                }
            }

            // Drawn after the screen on every frame, even when no screen is current, so the UI
            // layer also sits on top of transitions.
            universalUI.draw(spriteBatch, MUAdv.MonsterUpAdventures.globalTransformation);
        }

        public void update(GameTime gameTime)
        {
            // Only the current screen updates; during a transition the old screen is a frozen
            // snapshot.
            if (currentScreen > -1) screens[currentScreen].update(gameTime);

            universalUI.update();
        }
    }
}
