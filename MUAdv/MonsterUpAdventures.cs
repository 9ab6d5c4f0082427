/*
 * Builds the game object with a 480x800 portrait back buffer. In Initialize it derives the scale
 * from that layout to the real back buffer, reads the stored settings, and sets up vibration, the
 * interstitial ad and a hidden bloom component. LoadContent fills the static font, sounds, songs
 * and lines that screens read, and starts the screen manager on the main menu. Each frame, Update
 * turns a fresh Back press into the manager's back handling, updates the manager and exits when it
 * asks to. Draw clears to black and lets the manager draw before the components.
 */
#region Using Statements
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Ads;
using Android.OS;
using BloomPostprocess;
using Engine;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MUAdv.screens;
using UserInterface;
#endregion

namespace MUAdv
{
    /// <summary>
    /// The game: sets up the 480x800 portrait layout and the shared resources every screen reads,
    /// then runs the screen manager, starting at the main menu.
    /// </summary>
    public class MonsterUpAdventures : Game
    {
        public static GraphicsDeviceManager graphics;
        public static SpriteBatch spriteBatch;
        public static ContentManager cm;
        public static SpriteFont spriteFont;
        public static SoundEffect buttonClickSfx, switchClickSfx, musicEnding1, musicEnding2;
        public static Song menuMusic, inGameMusic;

        /// <summary>
        /// Layout size every screen draws in; the back buffer is asked for the same size, but the
        /// device may give another.
        /// </summary>
        public static int screenSizeX = 480, screenSizeY = 800;
        /// <summary>
        /// Identity until Initialize replaces it with the layout-to-back-buffer scale.
        /// </summary>
        public static Matrix globalTransformation = Matrix.Identity;
        public static Viewport gameViewport;

        /// <summary>
        /// Defaults until readSettings loads the stored switches; UI.sounds follows SFX.
        /// </summary>
        public static bool music = true, SFX = true, vibration = true, dynamic = true;
        public static bool isTrial = true, lowMemoryDevice = false, draw3d = false, adAvailable = false;
        public static int totalDiamonds, totalRubins, currentSavedGame;

        public static InterstitialAd interstitial;
        public static Vibrator rumbler;
        public static Accelerometer accelSensor;
        public static BloomComponent bloomComponent;
        public static PrimitiveLine line, line2;

        // The last stage of the map, 20, is the boss's lair.
        public static List<int> levelsThatRain = new List<int> { 4, 9, 14 };
        public static List<int> levelsThatSnow = new List<int> { 7, 12, 17 };
        public static List<int> levelsMinions = new List<int> { 5, 10, 15, 20 };

        internal screenManager manager;
        bool backPressed;

        public MonsterUpAdventures()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = screenSizeX;
            graphics.PreferredBackBufferHeight = screenSizeY;
            graphics.SupportedOrientations = DisplayOrientation.Portrait;
            Content.RootDirectory = "Content";
            // Shared so screens load through the game's own content manager.
            cm = Content;
        }

        /// <summary>
        /// Reads the switches of the settings screen; runs at start and on every entry to the main
        /// menu, which is where the settings screen always returns.
        /// </summary>
        public static void readSettings()
        {
            music = gameSettings.GetValueOrDefault<bool>("music", true, Game.Activity);
            SFX = gameSettings.GetValueOrDefault<bool>("sounds", true, Game.Activity);
            vibration = gameSettings.GetValueOrDefault<bool>("vibration", true, Game.Activity);
            dynamic = gameSettings.GetValueOrDefault<bool>("dynamic", true, Game.Activity);
            UI.sounds = SFX;
        }

        protected override void Initialize()
        {
            // The layout is 480x800; the back buffer's size scales it.
            globalTransformation = Matrix.CreateScale(GraphicsDevice.PresentationParameters.BackBufferWidth / (float)screenSizeX, GraphicsDevice.PresentationParameters.BackBufferHeight / (float)screenSizeY, 1f);
            // With a 720x1280 back buffer the scale above is 1.5 by 1.6; the viewport taken here
            // is the device's, not the layout's.
            gameViewport = GraphicsDevice.Viewport;
            UI.UIViewport = gameViewport;

            // Trial state and the 3D choice are read only here, unlike the settings switches.
            isTrial = Guide.IsTrialMode;
            draw3d = gameSettings.GetValueOrDefault<bool>("3d", false, Game.Activity);
            readSettings();

            rumbler = (Vibrator)Game.Activity.GetSystemService(Context.VibratorService);
            interstitial = new InterstitialAd(Game.Activity);
            // The interstitial is requested as a test request, and adAvailable records whether it
            // is loaded at this moment.
            interstitial.LoadAd(MonsterUpAdventuresActivity.GetAdRequest(true));
            adAvailable = interstitial.IsLoaded;

            bloomComponent = new BloomComponent(this);
            // Starts hidden; components draw in base.Draw, after the screens.
            bloomComponent.Visible = false;
            Components.Add(bloomComponent);

            // manager is created in LoadContent, which base.Initialize runs, so a device reset
            // after start-up reaches it.
            GraphicsDevice.DeviceReset += (sender, e) => manager.processReset();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            spriteFont = Content.Load<SpriteFont>("fonts/new");
            buttonClickSfx = Content.Load<SoundEffect>("sounds/click");
            switchClickSfx = Content.Load<SoundEffect>("sounds/switch");
            musicEnding1 = Content.Load<SoundEffect>("sounds/ending1");
            musicEnding2 = Content.Load<SoundEffect>("sounds/ending2");
            menuMusic = Content.Load<Song>("music/menu");
            inGameMusic = Content.Load<Song>("music/ingame");

            line = new PrimitiveLine(GraphicsDevice);
            line2 = new PrimitiveLine(GraphicsDevice);

            // The manager gets the layout size, the shared sprite batch and the content manager;
            // init runs before the main menu is added as the first screen.
            manager = new screenManager(GraphicsDevice, screenSizeX, screenSizeY, spriteBatch, this, ref cm);
            manager.init();
            manager.addScreen(new mainMenuScreen(ref spriteBatch, cm));
        }

        protected override void Update(GameTime gameTime)
        {
            // Android's Back: the GamePad Back button or Escape, once per press.
            bool back = GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape);
            // backPressed holds last frame's state, so holding Back fires the handler only on the
            // frame it goes down.
            if (back && !backPressed)
                manager.handleBackButton();
            backPressed = back;

            manager.update(gameTime);

            // Checked after this frame's Back handling and screen update.
            if (manager.mustExitGame())
                Exit();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Screens draw first; base.Draw then draws the components, such as the bloom, over
            // them.
            GraphicsDevice.Clear(Color.Black);
            manager.draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
