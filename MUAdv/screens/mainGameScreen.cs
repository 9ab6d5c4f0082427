/*
 * Runs one play session of a vertical jumping game: the hero bounces up generated platforms,
 * steers by tilt and collects jewels, or fights a boss on some levels. load sets up particles,
 * fonts, shared textures and the UI. loadSpecifics then loads the level and hero textures and
 * calls initLevel to build the platform and jewel lists. Each update step drives moveHero, scroll,
 * checkCollisions and the boss. draw renders the layers and, through drawProgress and drawOutcome,
 * also detects a pass, runs the token wheel and shows the score. The methods share state through
 * instance fields; endRun stops play, and die banks the jewels and leaves.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Engine;
using UserInterface;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework.Audio;
using System;
using System.Threading;

namespace MUAdv.screens
{


/// <summary>
/// The screen hooks it overrides are update, draw, load, initRendertargets and handleBackButton.
/// The public setters setLevel, setHeroID and setMultiplayer must be called before loadSpecifics,
/// because loadSpecifics and initLevel read those fields to pick textures and to decide how the
/// level is generated.
/// </summary>
internal class mainGameScreen : screen
{
    /// <summary>
    /// Selects the boss behaviour in updateMinion. initLevel picks a value by the level's position
    /// in levelsMinions. simple and mirage only move between targets. target and bomber also drop
    /// bombs on a timer, and bomber sometimes drops a diamond that hurts it when caught.
    /// </summary>
    private enum MinionType
    {
        simple = 0,
        mirage = 1,
        target = 2,
        bomber = 3
    }

    /// <summary>
    /// none while the run is being played. It is set to passed or failed before or around endRun.
    /// draw reads it to decide between the HUD and the result screen, drawProgress reads it to
    /// avoid passing twice, and handleBackButton reads it to decide between pausing and leaving.
    /// </summary>
    private enum gameOutcome
    {
        passed = 0,
        failed = 1,
        none = 2
    }

    //building blocks
    readonly List<Sprite> clouds1 = new List<Sprite>();
    /// <summary>
    /// clouds1, clouds2 and clouds3 are the parallax layers. updateClouds moves them at 0.2, 0.4
    /// and 0.6 times the scroll and stretches them vertically by scroll/20, /10 and /5, so the
    /// nearer layers react more strongly to fast climbs.
    /// </summary>
    readonly List<Sprite> clouds2 = new List<Sprite>();
    readonly List<Sprite> clouds3 = new List<Sprite>();

    /// <summary>
    /// Hero 4's own bounce platform. It is not in platforms, so scroll, removal and the pass count
    /// never touch it. drawPlatforms moves it 100 px above the touch point each frame, and
    /// checkCollisions tests it separately while the power is held.
    /// </summary>
    private platform SpecialPlatform;

    /// <summary>
    /// All platforms of the run, in screen coordinates that scroll shifts every frame. Its Count is
    /// the progress measure: drawProgress compares it with totalPlatforms, and a non-boss level
    /// passes when 2 or fewer remain. Items are removed by scroll (below 850), by single-use
    /// landings and by hero 8's power.
    /// </summary>
    public List<platform> platforms = new List<platform>();

    /// <summary>
    /// Diamonds, rubins, tokens and boss bombs all share this list. On boss levels the tag field
    /// records the bomb's state, and updateMinion applies gravity to every entry.
    /// </summary>
    readonly List<jewel> jewels = new List<jewel>();

    /// <summary>
    /// Rises by one per drawn frame while the field effect is on, up to 40, and feeds the
    /// distortion strength at the hero as timer × 5. draw sets it back to 0 in any frame without a
    /// field or flame effect, so each activation ramps up again from nothing.
    /// </summary>
    private int magnetWarpTimer;

    //progress
    public string levelName = string.Empty;
    /// <summary>
    /// Climb fraction. scroll raises it per scrolled pixel and draw clamps it to 0..1. moveHero
    /// treats exactly 0 as "not started": falling below 850 then bounces the hero back up instead
    /// of killing it, so the very first fall of a run is always forgiven.
    /// </summary>
    private float progress;
    /// <summary>
    /// Fraction of platforms already gone, written by drawProgress each frame as 1 minus the
    /// remaining ratio.
    /// </summary>
    private float oldPercentage;
    /// <summary>
    /// Hero centre in game-space pixels; Y grows downward. initLevel resets it to (240, 750) near
    /// the bottom. moveHero, scroll, checkPlatform and the powers all write it, and drawHero copies
    /// it into the sprite before drawing.
    /// </summary>
    private Vector2 heroPosition = new Vector2(240f, 750f);
    /// <summary>
    /// Per-frame velocity before moveHero divides it by adjust; negative Y is upward. This
    /// initializer uses this class's initialJump of −25, while initLevel and the landings use
    /// platform.initialJump.
    /// </summary>
    private Vector2 heroVelocity = new Vector2(0f, initialJump);
    /// <summary>
    /// Set through setLevel. It picks texture names in loadSpecifics, the diamond price in
    /// prepareToDie, the unlock count and the wheel's bonus key. initLevel receives it as a
    /// parameter and stores its own copy in currentLevelID.
    /// </summary>
    private int level = 1;
    private int enemyFrame;
    private int enemyProgress;

    /// <summary>
    /// Divides both motion and gravity in moveHero, so one unit of heroVelocity moves the hero 0.75
    /// px per frame. prepareToDie also divides the rescue bounce by it.
    /// </summary>
    private const float adjust = 1.3333f;

    //game variables
    public Vector3 accelState = new Vector3();

    /// <summary>
    /// Filled from the level lists in initLevel. The random weather start in updateGame tests snow
    /// first, so a level listed for both, or any multiplayer game, only ever starts snow at random,
    /// never rain.
    /// </summary>
    private bool allowedToRain;
    private bool allowedToSnow;
    private SpriteFont sf;
    private SpriteFont sf_big;
    private SpriteFont newFont;
    private SpriteFont newFont_big;

    //gameplay variables
    private bool blockScroll;
    /// <summary>
    /// True from the moment the hero enters the slingshot pocket until release, or until the
    /// slingshot's fade-out drops its alpha below zero. While it is true, draw pins the hero to the
    /// pocket with zero velocity.
    /// </summary>
    private bool caughtOnSlingshot;
    /// <summary>
    /// Frames left in the pre-play countdown. While it is above 0, updateGame only counts it down
    /// (or runs the pause UI), and draw shows the countdown instead of the HUD. initLevel sets 240,
    /// and unpausing during play sets 200.
    /// </summary>
    private int countDownTimer = 240;
    private int currentLevelID;
    /// <summary>
    /// Last sampled platforms.Count. It is refreshed in drawProgress and at the end of updateGame.
    /// draw eases scrollProgress toward its ratio to totalPlatforms, which is what slides the
    /// background.
    /// </summary>
    private int currentPlatforms;
    /// <summary>
    /// Set by endRun. While true, updateGame skips collisions and drifts the view, and scroll stops
    /// carrying the hero and the particles with the world.
    /// </summary>
    private bool dead;
    /// <summary>
    /// Counts from 200 down to 0, but only while dead. The powers, field and slingshot all test
    /// deadTimer == 200, so that test means "still alive". When it reaches 0 with no outcome set,
    /// the run is marked failed.
    /// </summary>
    private int deadTimer = 200;
    /// <summary>
    /// Set to 3 when the diamond target is reached, to pop the icon. drawInfo shrinks it back
    /// toward 1 by a fiftieth of the excess each frame.
    /// </summary>
    private float diamondIconScale = 1f;
    private int diamondsCollected;
    private int diamondsLost;
    /// <summary>
    /// Jewel targets for the pass stamp and the unlock. initLevel overwrites them with 0 on boss
    /// levels and with level-based values in single player. In multiplayer they keep whatever they
    /// held before.
    /// </summary>
    private int diamondsNeeded = 50;
    private string enemyName = "OtherPlayer";
    private Vector2 enemyPosition = Vector2.Zero;

    //enemy variables
    private Vector2 enemyVelocity = Vector2.Zero;

    /// <summary>
    /// Stays within −10..10. Moving right pulls it down by one per frame and any other motion
    /// pushes it up. The sprite is mirrored only while it is above 0, so a change of direction
    /// shows after about 10 frames.
    /// </summary>
    private int flipTimer;
    private gameOutcome finalOutcome = gameOutcome.none;
    /// <summary>
    /// After dividing by adjust it adds about 0.5625 to heroVelocity.Y per frame (0.75 / 1.3333),
    /// and half that while hero 3's slow motion is on. From a −25 jump the hero therefore climbs
    /// for about 44 frames.
    /// </summary>
    private float gravity = 0.75f;
    private bool isTablet;
    private List<item> items = new List<item>();
    /// <summary>
    /// Hero 6's pull field. draw copies specialPowerActive into it each frame while play is on.
    /// While it is true, updateJewels pulls nearby jewels toward the hero and draw distorts the
    /// background around them.
    /// </summary>
    private bool fieldActive;
    /// <summary>
    /// The two ring scales for the field. fieldTimer shrinks by 0.02 and fieldTimer2 by 0.01 per
    /// frame; each jumps back to 1 below 0.1 and 0.2 respectively, so the two rings pulse at
    /// different rates.
    /// </summary>
    private float fieldTimer;
    private float fieldTimer2;
    /// <summary>
    /// Hero 8's flame wall. updateGame raises flamesProgress by 0.03 per frame and ends the effect
    /// once it passes 3, about 100 frames. draw spreads two walls up and down from y 400, fading
    /// them as progress reaches 1.
    /// </summary>
    private bool flamesActive;
    private float flamesProgress;
    /// <summary>
    /// Chooses the monster texture in loadSpecifics and which power a held touch triggers: 2 stand
    /// still, 3 slow motion, 4 own platform, 5 slingshot, 6 field, 7 teleport, 8 flame wall. The
    /// power meter is drawn only for ids above 1.
    /// </summary>
    private int heroID = 1;
    /// <summary>
    /// Width of one sprite frame. moveHero lets a third of it go past either screen edge before
    /// wrapping the hero to the other side.
    /// </summary>
    private float heroWidth;

    /// <summary>
    /// isHost becomes true after a youarehost packet. mustSync holds back local generation in
    /// initLevel. Because initLevel sets mustSync back to true at its end, it is false only while
    /// the host's own initLevel call runs.
    /// </summary>
    private bool isHost;
    private bool mustSync = true;
    private bool multiplayer;

    //UI and controls
    private UI inAlwaysGameUI;
    /// <summary>
    /// The pause panel, with quit, restart, the sound, music and vibration toggles and level
    /// progress. gameOverUI shares quit and restart and adds buy when the store is on.
    /// inAlwaysGameUI holds only the power meter. Each UI is updated and drawn only in its own
    /// state.
    /// </summary>
    private UI gamePauseUI;
    private UI gameOverUI;
    /// <summary>
    /// Touch state sampled at the end of updateGame. Every consumer in the next frame, including
    /// manageTouch and the UIs, therefore works on touches that are one frame old.
    /// </summary>
    private TouchCollection gameTC;
    /// <summary>
    /// receivedPacket ignores packets whose first field equals this value as text.
    /// </summary>
    private int netIdentifier;
    /// <summary>
    /// Frame counter for the result sequence. While the wheel runs it covers 0..150 and then
    /// restarts at 0. On the score sheet, 130 settles the result and 501 marks it frozen, which
    /// also stops world updates in updateGame.
    /// </summary>
    private int outcomeTimer;
    private bool paused;
    private float pointer_rotation;
    private GameTime previousGameTime;
    private float rainTimer;
    private bool raining;
    private Random rnd = new Random();
    private int rubinsCollected;
    private int rubinsLost;
    private int rubinsNeeded = 3;
    private float rubinIconScale = 1f;
    /// <summary>
    /// Eased ratio of remaining to total platforms; it starts at 1. draw offsets the background by
    /// −1248 × it, so the picture slides as platforms disappear.
    /// </summary>
    private float scrollProgress = 1f;
    /// <summary>
    /// This frame's world shift, rebuilt from zero in moveHero. Positive Y moves everything down,
    /// which is how climbing is shown. scroll applies it to platforms, jewels, clouds, grass,
    /// particles and the hero's Y.
    /// </summary>
    private Vector2 scrollVector = Vector2.Zero;
    /// <summary>
    /// Multiplayer scroll total. It grows with local scrolling once synced, shrinks with addscrolly
    /// packets, and is added to the opponent's reported Y.
    /// </summary>
    private float scrollY;
    /// <summary>
    /// True while hero 5's slingshot is held. collisions are skipped, and moveHero does not
    /// overwrite the X velocity while it is set.
    /// </summary>
    private bool slingShotActive;
    private float slingShotAlphaTimer;
    /// <summary>
    /// 1 means idle. A held slingshot sets it to 100. After release draw counts it down one per
    /// frame back to 1, and moveHero blends the shot's sideways speed into the tilt over that span.
    /// </summary>
    private float slingShotTimer = 1f;
    private float slingShotXShot;
    private bool snowing;
    private float snowTimer;
    /// <summary>
    /// One meter for all powers, 0..1000. manageTouch drains and refills it and mirrors it into the
    /// meter bar. Heroes 7 and 8 fire only when it is exactly full and spend it all at once; the
    /// others drain it while held.
    /// </summary>
    private float specialPowerMeter = 1000f;
    private float specialPowerMeterMax = 1000f;
    private float specialPowerRechargeRate = 2f;
    private float specialPowerUseRate = 5f;
    /// <summary>
    /// Vertical slide-in distance of the bonus wheel. endRun and initLevel reset it to 450, and
    /// drawOutcome closes a fifth of the gap each frame.
    /// </summary>
    private float wheelOffset = 450f;
    private float wheel_rotate_speed;
    private float wheel_rotation;

    //textures
    private Texture2D bomb;
    private Texture2D bomb2;
    private Texture2D background;
    private Texture2D banner;
    private Texture2D clockTexture;
    private Texture2D flamesTex;
    private Texture2D pausedT;
    private Texture2D resultT;

    /// <summary>
    /// Multiplayer flag set by the start, ready and host packets and cleared by the end packets. It
    /// gates the accumulation of scrollY.
    /// </summary>
    private bool inGame;

    /// <summary>
    /// Downward offset of the grass strip drawn at y 760. scroll adds the vertical scroll until an
    /// outcome is set, and draw stops drawing the grass once the offset reaches 40.
    /// </summary>
    private float grassY = 0f;

    /// <summary>
    /// True on boss levels, set in initLevel from levelsMinions. It turns off the jewel targets,
    /// sideways wrapping, the top info bar, the progress bar and touch powers, and it stops
    /// scrolling while the boss is on-screen.
    /// </summary>
    private bool minionLair = false;
    private Texture2D useoncePlatformTexture;

    //sfx
    private SoundEffect bigSpringSfx;
    private Texture2D breakablePlatform;
    private ParticleSystem boostParticleSystem;
    private ParticleSystem cloudPuffParticleSystem;
    private Sprite countdownSprite;
    private Texture2D diamond;
    private RenderTarget2D backgroundEffect;
    private SoundEffect diamondCompleteSfx;
    private SoundEffect diamondSfx;
    private Sprite enemySprite;
    private SoundEffect explosionSfx;
    private Texture2D failedStamp;
    private SoundEffect fallSfx;
    private Texture2D field;
    private Sprite heroSprite;
    private Texture2D heroTexture;
    private Texture2D info;
    /// <summary>
    /// False while the token wheel is pending. drawOutcome draws the wheel instead of the score
    /// sheet, gameOverUI stays hidden, and handleBackButton ignores the key until it becomes true.
    /// </summary>
    private bool wheel_is_done = false;
    private SoundEffect jumpSfx;
    private Texture2D luck;

    private ParticleSystem loseDiamondsParticleSystem;
    private SoundEffect loseJewelsSfx;

    private Texture2D raysTexture;

    private SoundEffect teleportSfx;
    private Texture2D musicOffTexture;
    private Texture2D musicOnTexture;
    private Texture2D normalPlatform;
    private Texture2D passedStamp;
    private SoundEffect rubinSfx;
    private Texture2D rubin;
    private SoundEffect rubinsCompleteSfx;
    private Texture2D slingshot;
    private Texture2D slingshot_pocket;

    private SoundEffect smallSpringSfx;
    private ParticleSystem snowParticleSystem;
    private ParticleSystem rainParticleSystem;
    private ParticleSystem skullsParticleSystem;
    private ParticleSystem bombFuseParticleSystem;
    private Texture2D snowPlatform1, snowPlatform2, rainPlatform1, rainPlatform2;
    private ParticleSystem snowStepParticleSystem;
    private Texture2D soundsOffTexture;
    private Texture2D soundsOnTexture;
    private bool specialPowerActive;
    Texture2D spikesPlatform;
    private SoundEffect minionHitSfx;
    private SoundEffect minionDropBombSfx;
    /// <summary>
    /// Set to 50 when the boss dies and counted down in draw. Bloom stays on and the result screen
    /// waits until it reaches 0.
    /// </summary>
    private int minionDeathTimer = 0;
    private int minionLife = 3;
    private bool minionIsAlive = false;
    /// <summary>
    /// While true, the boss blinks, contact with the hero is ignored and no drops are made.
    /// updateMinion counts minionShieldTimer down and lowers the shield at 0.
    /// </summary>
    private bool minionShield = true;
    private int minionShieldTimer = 0;
    /// <summary>
    /// Cycles through 1..100 in updateMinion. Drops are keyed to the exact values 33, 66 and 100
    /// depending on the boss's remaining life.
    /// </summary>
    private int minionAttackTimer = 0;
    /// <summary>
    /// Tracks the y of the topmost generated row as scrolling moves it down from −89,700.
    /// prepareToDie spreads the re-dropped diamonds between the screen and that height, so they
    /// stay within the part of the climb that is left.
    /// </summary>
    private float highestPlatform = 0f;
    /// <summary>
    /// Point the boss steers toward. updateMinion picks a new one only after the boss has snapped
    /// exactly onto the old one.
    /// </summary>
    private Vector2 minionTarget = new Vector2(240, 50);
    private Vector2 minionVelocity = Vector2.Zero;
    private Sprite minionSprite;    
    private MinionType minionType;
    private Texture2D progressBar;
    private Texture2D springLargePlatform;
    private Texture2D springSmallPlatform;
    private bool sync = false;
    private bool timerRunning;
    private Texture2D token;
    private SoundEffect tokenSfx;
    /// <summary>
    /// Tokens picked up this run. Each wheel stop spends one, one sector gives one back, and the
    /// wheel is shown only if this is above 0 when endRun runs.
    /// </summary>
    private int tokensCollected = 0;
    private Sprite tokensSprite;
    /// <summary>
    /// Set to 1 on a token pickup. drawJewels lowers it by 0.01 per frame, so the popup lasts about
    /// 100 frames.
    /// </summary>
    private float tokensSpriteAlpha = 0f;
    private Texture2D topBackgroundTexture;
    private float topInfoProgress;
    /// <summary>
    /// Milliseconds of play, added each update while timerRunning. It is shown as mm:ss and becomes
    /// the speed score on a pass.
    /// </summary>
    private double totalGameTime;
    private int totalPlatforms;
    /// <summary>
    /// Touch point of the held power in game space. Hero 4's platform sits 100 px above it and hero
    /// 5's pocket 40 px above it.
    /// </summary>
    private Vector2 specialPowerPosition = Vector2.Zero;
    private Texture2D vibrationOffTexture;
    private Texture2D vibrationOnTexture;
    private Texture2D wheel;
    private Texture2D wheel_pointer;

    private readonly List<string> commandsBuffer = new List<string>();

    private ParticleSystem getJewelParticleSystem;

    private Texture2D grass;


    /// <summary>
    /// The SpriteBatch argument is not stored; drawing uses the shared
    /// MonsterUpAdventures.spriteBatch. Nothing is loaded here, so load and loadSpecifics must run
    /// before the first update or draw.
    /// </summary>
    public mainGameScreen(ref SpriteBatch sb, ContentManager cm) : base(cm)
    {
        // die and the level-20 ending remove the screen by this name.
        screenName = "gameScreen";
    }


    /// <summary>
    /// Stores a third of the negated X reading. moveHero multiplies it by 90, so a reading of −0.5
    /// gives accelState.X ≈ 0.1667 and a sideways speed of 15 before the divide by 1.3333. Only X
    /// is ever written.
    /// </summary>
    public void AccelerometerReadingChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
    {
        if (isTablet) accelState.X = -e.SensorReading.Acceleration.X / 3;
        else accelState.X = -e.SensorReading.Acceleration.X / 3;
    }


    /// <summary>
    /// Must be called before loadSpecifics, which builds texture names from level and passes it to
    /// initLevel.
    /// </summary>
    public void setLevel(int newLevel)
    {
        level = newLevel;
    }

    /// <summary>
    /// Takes the nine systems out of the game's component list. restartClicked and die call it
    /// before switching screens, so the particles do not outlive this screen.
    /// </summary>
    private void removeParticleSystems()
    {
        currentManager.getGame().Components.Remove(getJewelParticleSystem);
        currentManager.getGame().Components.Remove(boostParticleSystem);
        currentManager.getGame().Components.Remove(cloudPuffParticleSystem);
        currentManager.getGame().Components.Remove(skullsParticleSystem);
        currentManager.getGame().Components.Remove(snowParticleSystem);
        currentManager.getGame().Components.Remove(rainParticleSystem);
        currentManager.getGame().Components.Remove(loseDiamondsParticleSystem);
        currentManager.getGame().Components.Remove(snowStepParticleSystem);
        currentManager.getGame().Components.Remove(bombFuseParticleSystem);
    }

    /// <summary>
    /// Creates the nine particle systems from their named settings, each with 30 as the third
    /// argument, draw order 200 and the global transformation, and adds them to the game's
    /// components. removeParticleSystems undoes exactly this set.
    /// </summary>
    private void initParticleSystems()
    {
        boostParticleSystem = new ParticleSystem(currentManager.getGame(), "BoostSettings", 30, MonsterUpAdventures.globalTransformation);
        boostParticleSystem.DrawOrder = 200;
        currentManager.getGame().Components.Add(boostParticleSystem);

        getJewelParticleSystem = new ParticleSystem(currentManager.getGame(), "JewelSettings", 30, MonsterUpAdventures.globalTransformation);
        getJewelParticleSystem.DrawOrder = 200;
        currentManager.getGame().Components.Add(getJewelParticleSystem);

        skullsParticleSystem = new ParticleSystem(currentManager.getGame(), "skullsSettings", 30, MonsterUpAdventures.globalTransformation);
        skullsParticleSystem.DrawOrder = 200;
        currentManager.getGame().Components.Add(skullsParticleSystem);

        cloudPuffParticleSystem = new ParticleSystem(currentManager.getGame(), "cloudPuffSettings", 30, MonsterUpAdventures.globalTransformation);
        cloudPuffParticleSystem.DrawOrder = 200;
        currentManager.getGame().Components.Add(cloudPuffParticleSystem);

        snowParticleSystem = new ParticleSystem(currentManager.getGame(), "snowSettings", 30, MonsterUpAdventures.globalTransformation);
        snowParticleSystem.DrawOrder = 200;
        currentManager.getGame().Components.Add(snowParticleSystem);

        bombFuseParticleSystem = new ParticleSystem(currentManager.getGame(), "bombFuseFire", 30, MonsterUpAdventures.globalTransformation);
        bombFuseParticleSystem.DrawOrder = 200;
        currentManager.getGame().Components.Add(bombFuseParticleSystem);

        rainParticleSystem = new ParticleSystem(currentManager.getGame(), "rainSettings", 30, MonsterUpAdventures.globalTransformation);
        rainParticleSystem.DrawOrder = 200;
        currentManager.getGame().Components.Add(rainParticleSystem);

        loseDiamondsParticleSystem = new ParticleSystem(currentManager.getGame(), "loseDiamondsSettings", 30, MonsterUpAdventures.globalTransformation);
        loseDiamondsParticleSystem.DrawOrder = 200;
        currentManager.getGame().Components.Add(loseDiamondsParticleSystem);

        snowStepParticleSystem = new ParticleSystem(currentManager.getGame(), "snowStepSettings", 30, MonsterUpAdventures.globalTransformation);
        snowStepParticleSystem.DrawOrder = 200;
        currentManager.getGame().Components.Add(snowStepParticleSystem);
    }

    /// <summary>
    /// Call after load and after setLevel and setHeroID. It loads the per-level platform, grass and
    /// background textures and the hero sheet, builds the hero animations and clouds, and finally
    /// runs initLevel, which needs these textures and the jewel textures from load.
    /// </summary>
    public void loadSpecifics()
    {
        // Plays are counted so that an interstitial shows at most every 5th start. When no ad is
        // ready, a new one is requested instead.
        gameSettings.AddOrUpdateValue("timesPlayed", gameSettings.GetValueOrDefault<int>("timesPlayed", 0, Microsoft.Xna.Framework.Game.Activity) + 1, Microsoft.Xna.Framework.Game.Activity);
        if (gameSettings.GetValueOrDefault<int>("timesPlayed", 0, Microsoft.Xna.Framework.Game.Activity) >= 5)
        {
            if (MonsterUpAdventures.adAvailable)
            {
                // The counter resets only when an ad is actually shown. Without a ready ad it
                // keeps growing past 5, so each later start retries.
                gameSettings.AddOrUpdateValue("timesPlayed", 0, Microsoft.Xna.Framework.Game.Activity);
                MonsterUpAdventures.adAvailable = false;
                MonsterUpAdventures.interstitial.Show();
                // Showing uses up the loaded ad, so the next request is made right away.
                MonsterUpAdventures.interstitial.LoadAd(MonsterUpAdventuresActivity.GetAdRequest(true));
            }
            else
            {
                MonsterUpAdventures.interstitial.LoadAd(MonsterUpAdventuresActivity.GetAdRequest(true));
            }
        }

        // Level assets follow fixed name patterns; for example, level 3 loads levels/level3,
        // grass/level3 and platforms/level3_normal.
        background = content.Load<Texture2D>("levels/level" + level);
        grass = content.Load<Texture2D>("grass/level" + level);
        normalPlatform = content.Load<Texture2D>("platforms/level" + level + "_normal");
        breakablePlatform = content.Load<Texture2D>("platforms/level" + level + "_breakable");
        spikesPlatform = content.Load<Texture2D>("platforms/level" + level + "_spikes");
        springLargePlatform = content.Load<Texture2D>("platforms/level" + level + "_spring_large");
        springSmallPlatform = content.Load<Texture2D>("platforms/level" + level + "_spring_small");
        useoncePlatformTexture = content.Load<Texture2D>("platforms/level" + level + "_useonce");

        heroTexture = content.Load<Texture2D>("monsters/monster" + heroID);
        heroSprite = new Sprite(heroTexture, heroPosition, 20, 5, 4, 1f);
        // Frame ranges are 11–19 rotate, 6–7 fall, 0–5 jump (ping-pong) and 8–10 die.
        // checkPlatform, moveHero's slingshot and prepareToDie switch between these names by
        // string.
        SpriteAnimation animation = new SpriteAnimation("rotate", 11, 19, 75);
        animation.setAnimationType(SpriteAnimation.animationType.loop);
        heroSprite.addAnimation(animation);
        animation = new SpriteAnimation("fall", 6, 7, 300);
        animation.setAnimationType(SpriteAnimation.animationType.loop);
        heroSprite.addAnimation(animation);
        animation = new SpriteAnimation("jump", 0, 5, 100);
        animation.setAnimationType(SpriteAnimation.animationType.pingPong);
        heroSprite.addAnimation(animation);
        animation = new SpriteAnimation("die", 8, 10, 300);
        animation.setAnimationType(SpriteAnimation.animationType.loop);
        heroSprite.addAnimation(animation);
        // Jump is the starting animation; it is set again on each normal landing.
        heroSprite.setCurrentAnimation("jump");
        // Width of one frame; the sheet has several columns.
        heroWidth = heroTexture.Width / heroSprite.getTotalFramesColumns();

        // Clearing first means a second call rebuilds the three layers instead of adding to them.
        clouds1.Clear();
        clouds2.Clear();
        clouds3.Clear();

        // Three cloud layers of 5 each, scattered over X 50..450 and Y 0..800. The layers scroll
        // at different rates.
        Texture2D clouds1Tex = content.Load<Texture2D>("clouds/level" + level + "cloud1");
        for (int i = 0; i < 5; i++)
            clouds1.Add(new Sprite(clouds1Tex, new Vector2((float)rnd.NextDouble() * 400 + 50, (float)rnd.NextDouble() * MonsterUpAdventures.screenSizeY), 1, 0.4f));

        Texture2D clouds2Tex = content.Load<Texture2D>("clouds/level" + level + "cloud2");
        for (int i = 0; i < 5; i++)
            clouds2.Add(new Sprite(clouds2Tex, new Vector2((float)rnd.NextDouble() * 400 + 50, (float)rnd.NextDouble() * MonsterUpAdventures.screenSizeY), 1, 0.4f));

        Texture2D clouds3Tex = content.Load<Texture2D>("clouds/level" + level + "cloud3");
        for (int i = 0; i < 5; i++)
            clouds3.Add(new Sprite(clouds3Tex, new Vector2((float)rnd.NextDouble() * 400 + 50, (float)rnd.NextDouble() * MonsterUpAdventures.screenSizeY), 1, 0.4f));

        // Last, because initLevel builds platforms from the textures loaded above.
        initLevel(level);
    }

    public void init()
    {
        // Sized to the scaled screen so the distortion covers the whole display.
        backgroundEffect?.Dispose();
        // M11 and M22 are the global scale factors. For example, a 480 × 800 screen at scale 1.5
        // gets a 720 × 1200 target.
        backgroundEffect = new RenderTarget2D(MonsterUpAdventures.graphics.GraphicsDevice, (int)(MonsterUpAdventures.screenSizeX * MonsterUpAdventures.globalTransformation.M11), (int)(MonsterUpAdventures.screenSizeY * MonsterUpAdventures.globalTransformation.M22));
    }

    /// <summary>
    /// Rebuilds the distortion target through init, then lets the base class rebuild its own
    /// targets.
    /// </summary>
    public override void initRendertargets()
    {
        init();
        base.initRendertargets();
    }

    /// <summary>
    /// One-time setup in this order: the distortion target, particle systems, effects, tilt, fonts,
    /// shared textures, sounds and the three UIs. loaded is set only after all of these exist.
    /// </summary>
    public override void load()
    {
        init();

        initParticleSystems();

        // Effects are skipped on low-memory devices; the draw code checks the same flag.
        if (!MonsterUpAdventures.lowMemoryDevice)
        {
            General.initializeEffects(MonsterUpAdventures.graphics.GraphicsDevice);
        }

        // Both branches of the tilt handler compute the same value, so this flag does not change
        // the control feel.
        isTablet = General.isAndroidTablet();

        // Also resets accelState to zero before the sensor starts reporting.
        initAccelerometer();

        sf = content.Load<SpriteFont>("fonts/new");
        sf_big = content.Load<SpriteFont>("fonts/new_big");
        newFont = content.Load<SpriteFont>("fonts/new");
        newFont_big = content.Load<SpriteFont>("fonts/new_big");

        // Gestures are enabled only for the bonus wheel.
        TouchPanel.EnabledGestures = GestureType.None;

        resultT = content.Load<Texture2D>("backgrounds/result");
        pausedT = content.Load<Texture2D>("backgrounds/paused");
        banner = content.Load<Texture2D>("backgrounds/banner");

        wheel = content.Load<Texture2D>("wheel_of_fortune");
        luck = content.Load<Texture2D>("backgrounds/luck");
        wheel_pointer = content.Load<Texture2D>("wheel_pointer");

        bomb = content.Load<Texture2D>("minions/bomb");
        bomb2 = content.Load<Texture2D>("minions/bomb2");

        diamond = content.Load<Texture2D>("jewels/diamond");
        rubin = content.Load<Texture2D>("jewels/rubin");

        token = content.Load<Texture2D>("jewels/token");

        snowPlatform1 = content.Load<Texture2D>("platforms/snow");
        snowPlatform2 = content.Load<Texture2D>("platforms/snow2");
        rainPlatform1 = content.Load<Texture2D>("platforms/rain");
        rainPlatform2 = content.Load<Texture2D>("platforms/rain2");

        raysTexture = content.Load<Texture2D>("backgrounds/rays");

        slingshot = content.Load<Texture2D>("special/slingshot");
        slingshot_pocket = content.Load<Texture2D>("special/slingshot_pocket");
        field = content.Load<Texture2D>("special/field");
        grassY = 0f;

        info = content.Load<Texture2D>("backgrounds/infoscreen");

        clockTexture = content.Load<Texture2D>("jewels/clock");

        flamesTex = content.Load<Texture2D>("backgrounds/flame_wall");

        tokensSprite = new Sprite(content.Load<Texture2D>("jewels/tokens"), Vector2.Zero, 3, 1, 3, 1f);

        countdownSprite = new Sprite(content.Load<Texture2D>("backgrounds/countdown"), new Vector2(240, 500), 3, 1f);

        topBackgroundTexture = content.Load<Texture2D>("jewels/topbackground");

        failedStamp = content.Load<Texture2D>("stamps/failed");
        passedStamp = content.Load<Texture2D>("stamps/passed");

        soundsOnTexture = content.Load<Texture2D>("buttons/sounds_on");
        soundsOffTexture = content.Load<Texture2D>("buttons/sounds_off");

        musicOnTexture = content.Load<Texture2D>("buttons/music_on");
        musicOffTexture = content.Load<Texture2D>("buttons/music_off");

        vibrationOnTexture = content.Load<Texture2D>("buttons/vibration_on");
        vibrationOffTexture = content.Load<Texture2D>("buttons/vibration_off");

        progressBar = content.Load<Texture2D>("progress_bar");

        jumpSfx = content.Load<SoundEffect>("sounds/platform");
        smallSpringSfx = content.Load<SoundEffect>("sounds/spring_small");
        bigSpringSfx = content.Load<SoundEffect>("sounds/spring_big");
        explosionSfx = content.Load<SoundEffect>("sounds/explosion");
        diamondSfx = content.Load<SoundEffect>("sounds/coin1");
        rubinSfx = content.Load<SoundEffect>("sounds/coin2");
        tokenSfx = content.Load<SoundEffect>("sounds/token");
        teleportSfx = content.Load<SoundEffect>("sounds/teleport");
        minionHitSfx = content.Load<SoundEffect>("sounds/minionhit");
        minionDropBombSfx = content.Load<SoundEffect>("sounds/bomb_drop");
        loseJewelsSfx = content.Load<SoundEffect>("sounds/losecoins");
        fallSfx = content.Load<SoundEffect>("sounds/fall");
        diamondCompleteSfx = content.Load<SoundEffect>("sounds/coin1_complete");
        rubinsCompleteSfx = content.Load<SoundEffect>("sounds/coin2_complete");

        // The three UIs are filled below. Their controls are found later only by the string keys
        // used here, such as specialpowermeter and levelprogress.
        inAlwaysGameUI = new UI();
        gamePauseUI = new UI();
        gameOverUI = new UI();

        Texture2D quit = content.Load<Texture2D>("buttons/quit");
        gamePauseUI.addControl("quit", new UI.UIbutton(new Vector2(120f - quit.Width / 2f, 650), new Vector2(120f - quit.Width / 2f, 900), quit, quit, Color.White, 1f, 1f));
        gamePauseUI.getControl("quit").Clicked += quitClicked;
        ((gamePauseUI.getControl("quit") as UI.UIbutton)).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
        ((gamePauseUI.getControl("quit") as UI.UIbutton)).setPushEffect(0f);

        Texture2D specialpowerin = content.Load<Texture2D>("buttons/specialpowerin");
        Texture2D specialpowerout = content.Load<Texture2D>("buttons/specialpowerout");
        // Power meter bar from 0 to specialPowerMeterMax, starting full at 0.8 alpha. manageTouch
        // sets its progress and fades its alpha each frame.
        inAlwaysGameUI.addControl("specialpowermeter", new UI.UIprogressBar(new Vector2(40, 690), specialpowerout, specialpowerin, Color.White * 0.8f, 0.8f, 1f, 0f, specialPowerMeterMax, specialPowerMeterMax));

        Texture2D levelprogressin = content.Load<Texture2D>("buttons/levelprogressin");
        Texture2D levelprogressout = content.Load<Texture2D>("buttons/levelprogressout");
        // Its maximum is 100 (slingShotTimerMax), which matches the 0..100 percentage drawPause
        // writes into it. drawPause also hides it on boss levels.
        gamePauseUI.addControl("levelprogress", new UI.UIprogressBar(new Vector2(40, 400), levelprogressout, levelprogressin, Color.White, 0.8f, 1f, 0f, slingShotTimerMax, 0f));
        Texture2D buy = content.Load<Texture2D>("buttons/buy");
        // The buy button exists only when the store is enabled; it leaves through goToShop.
        if (General._isStoreEnabled)
        {
            gameOverUI.addControl("buy", new UI.UIbutton(new Vector2(350 - buy.Width / 2f, 450), new Vector2(178, -buy.Height), buy, buy, Color.White, 1f, Vector2.One));
            ((gameOverUI.getControl("buy") as UI.UIbutton)).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
            gameOverUI.getControl("buy").Clicked += goToShop;
        }


        gameOverUI.addControl("quit", new UI.UIbutton(new Vector2(120f - quit.Width / 2f, 650), new Vector2(120f - quit.Width / 2f, 900), quit, quit, Color.White, 1f, 1f));
        gameOverUI.getControl("quit").Clicked += quitClicked;
        ((gameOverUI.getControl("quit") as UI.UIbutton)).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
        ((gameOverUI.getControl("quit") as UI.UIbutton)).setPushEffect(0f);

        Texture2D restart = content.Load<Texture2D>("buttons/restart");
        gamePauseUI.addControl("restart", new UI.UIbutton(new Vector2(360f - restart.Width / 2f, 650), new Vector2(360f - restart.Width / 2f, 900), restart, restart, Color.White, 1f, 1f));
        gamePauseUI.getControl("restart").Clicked += restartClicked;
        ((gamePauseUI.getControl("restart") as UI.UIbutton)).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
        ((gamePauseUI.getControl("restart") as UI.UIbutton)).setPushEffect(0f);
        gameOverUI.addControl("restart", new UI.UIbutton(new Vector2(360f - restart.Width / 2f, 650), new Vector2(360f - restart.Width / 2f, 900), restart, restart, Color.White, 1f, 1f));
        gameOverUI.getControl("restart").Clicked += restartClicked;
        ((gameOverUI.getControl("restart") as UI.UIbutton)).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
        ((gameOverUI.getControl("restart") as UI.UIbutton)).setPushEffect(0f);

        gamePauseUI.addControl("sounds", new UI.UIcheckBox(new Vector2(96, 500), soundsOffTexture, soundsOnTexture, Color.White, 1f, 1f));
        gamePauseUI.getControl("sounds").Clicked += soundsClicked;
        ((gamePauseUI.getControl("sounds") as UI.UIcheckBox)).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
        ((gamePauseUI.getControl("sounds") as UI.UIcheckBox)).setPushEffect(0f);

        gamePauseUI.addControl("music", new UI.UIcheckBox(new Vector2(192, 500), musicOffTexture, musicOnTexture, Color.White, 1f, 1f));
        gamePauseUI.getControl("music").Clicked += musicClicked;
        ((gamePauseUI.getControl("music") as UI.UIcheckBox)).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
        ((gamePauseUI.getControl("music") as UI.UIcheckBox)).setPushEffect(0f);

        gamePauseUI.addControl("vibration", new UI.UIcheckBox(new Vector2(288, 500), vibrationOffTexture, vibrationOnTexture, Color.White, 1f, 1f));
        gamePauseUI.getControl("vibration").Clicked += vibrationClicked;
        ((gamePauseUI.getControl("vibration") as UI.UIcheckBox)).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
        ((gamePauseUI.getControl("vibration") as UI.UIcheckBox)).setPushEffect(0f);

        ((gamePauseUI.getControl("music") as UI.UIcheckBox)).setCheck(gameSettings.GetValueOrDefault<bool>("music", true, Microsoft.Xna.Framework.Game.Activity));
        ((gamePauseUI.getControl("sounds") as UI.UIcheckBox)).setCheck(gameSettings.GetValueOrDefault<bool>("sounds", true, Microsoft.Xna.Framework.Game.Activity));
        ((gamePauseUI.getControl("vibration") as UI.UIcheckBox)).setCheck(gameSettings.GetValueOrDefault<bool>("vibration", true, Microsoft.Xna.Framework.Game.Activity));

        mustSync = true;

        // Set only after every asset and control above exists.
        loaded = true;
    }

    /// <summary>
    /// Toggles only when the state differs, because pauseToggle flips it.
    /// </summary>
    public void setPause(bool newPause)
    {
        if (paused != newPause) pauseToggle(true);
    }

    public void setIfNotOutcomePause(bool newPause)
    {
        // Never pauses over a result screen.
        if (finalOutcome == gameOutcome.none && paused != newPause) pauseToggle(true);
    }

    /// <summary>
    /// Takes the checkbox's current state as the new setting, saves it, then mirrors it into
    /// UI.sounds and the global SFX flag that each Play call in this class checks.
    /// </summary>
    private void soundsClicked(object sender, TouchEventArgs e)
    {
        gameSettings.AddOrUpdateValue("sounds", (gamePauseUI.getControl("sounds") as UI.UIcheckBox).isChecked(), Microsoft.Xna.Framework.Game.Activity);
        gameSettings.saveSettings();

        UI.sounds = (gamePauseUI.getControl("sounds") as UI.UIcheckBox).isChecked();
        MonsterUpAdventures.SFX = UI.sounds;
    }

    /// <summary>
    /// Switching on restarts the in-game song and reapplies the stored volume, 0.5 by default.
    /// Switching off stops it. The global music flag is updated last.
    /// </summary>
    private void musicClicked(object sender, TouchEventArgs e)
    {
        gameSettings.AddOrUpdateValue("music", (gamePauseUI.getControl("music") as UI.UIcheckBox).isChecked(), Microsoft.Xna.Framework.Game.Activity);
        gameSettings.saveSettings();

        if ((gamePauseUI.getControl("music") as UI.UIcheckBox).isChecked())
        {
            General.startPlayingSong(MonsterUpAdventures.inGameMusic);
            General.setVolume(gameSettings.GetValueOrDefault<float>("volume", 0.5f, Microsoft.Xna.Framework.Game.Activity));
        }
        else
            General.stopPlayingSong();

        MonsterUpAdventures.music = (gamePauseUI.getControl("music") as UI.UIcheckBox).isChecked();
    }

    /// <summary>
    /// Saves the setting and updates the global flag that guards every rumbler call.
    /// </summary>
    private void vibrationClicked(object sender, TouchEventArgs e)
    {
        gameSettings.AddOrUpdateValue("vibration", (gamePauseUI.getControl("vibration") as UI.UIcheckBox).isChecked(), Microsoft.Xna.Framework.Game.Activity);
        gameSettings.saveSettings();

        MonsterUpAdventures.vibration = (gamePauseUI.getControl("vibration") as UI.UIcheckBox).isChecked();
    }

    /// <summary>
    /// Particle systems are unpaused before leaving, since the pause toggle flipped them.
    /// </summary>
    private void quitClicked(object sender, TouchEventArgs e)
    {
        // Quit is reached from the pause panel, so this toggle unpauses. That also resumes the
        // clock and sets a 200-frame countdown before die switches screens.
        pauseToggle(true);
        boostParticleSystem.setPause(false);
        cloudPuffParticleSystem.setPause(false);
        getJewelParticleSystem.setPause(false);
        skullsParticleSystem.setPause(false);
        rainParticleSystem.setPause(false);
        snowParticleSystem.setPause(false);
        bombFuseParticleSystem.setPause(false);
        snowStepParticleSystem.setPause(false);
        loseDiamondsParticleSystem.setPause(false);

        // Ads are turned off, then die(false) banks the jewels and returns to the map at this
        // level.
        MonsterUpAdventuresActivity.disableAds();
        die(false);
    }

    /// <summary>
    /// The same exit as quit, but die(true) opens the map at the shop. There is no pause toggle
    /// here, since buy exists only on the game-over panel.
    /// </summary>
    private void goToShop(object sender, TouchEventArgs e)
    {
        boostParticleSystem.setPause(false);
        cloudPuffParticleSystem.setPause(false);
        getJewelParticleSystem.setPause(false);
        skullsParticleSystem.setPause(false);
        rainParticleSystem.setPause(false);
        snowParticleSystem.setPause(false);
        bombFuseParticleSystem.setPause(false);
        snowStepParticleSystem.setPause(false);
        loseDiamondsParticleSystem.setPause(false);
        MonsterUpAdventuresActivity.disableAds();
        die(true);
    }

    /// <summary>
    /// Must be set before loadSpecifics, because initLevel only takes the multiplayer layout branch
    /// when it is true.
    /// </summary>
    public void setMultiplayer(bool newMultiplayer)
    {
        multiplayer = newMultiplayer;
    }

    /// <summary>
    /// Restarts through a separate restartScreen instead of reusing this instance. The particle
    /// components and the tilt handler are detached first, then the new screen receives the level,
    /// hero and name and is switched to.
    /// </summary>
    private void restartClicked(object sender, TouchEventArgs e)
    {
        MonsterUpAdventuresActivity.disableAds();
        // The song is restarted from the top, because endRun may have replaced it with an ending
        // tune.
        if (MonsterUpAdventures.music)
        {
            General.stopPlayingSong();
            General.startPlayingSong(MonsterUpAdventures.inGameMusic);
            General.setVolume(gameSettings.GetValueOrDefault<float>("volume", 0.5f, Microsoft.Xna.Framework.Game.Activity));
        }
        boostParticleSystem.setPause(false);
        cloudPuffParticleSystem.setPause(false);
        getJewelParticleSystem.setPause(false);
        skullsParticleSystem.setPause(false);
        rainParticleSystem.setPause(false);
        snowParticleSystem.setPause(false);
        bombFuseParticleSystem.setPause(false);
        snowStepParticleSystem.setPause(false);
        loseDiamondsParticleSystem.setPause(false);
        removeParticleSystems();
        MonsterUpAdventures.accelSensor.CurrentValueChanged -= AccelerometerReadingChanged;
        currentManager.removeScreen("restartScreen"); // the previous restart's screen, done
        // A fresh restartScreen is added after any earlier one with that name has been removed
        // above.
        currentManager.addScreen(new restartScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
        ((restartScreen)currentManager.getScreen("restartScreen")).setLevel(currentLevelID);
        ((restartScreen)currentManager.getScreen("restartScreen")).setHeroID(heroID);
        ((restartScreen)currentManager.getScreen("restartScreen")).setLevelName(levelName);
        currentManager.switchToScreen("restartScreen", true);
    }

    /// <summary>
    /// Builds a fresh run. The list, weather and timer state are all reset here, so restarts reuse
    /// this method.
    /// </summary>
    private void initLevel(int levelID)
    {
        // currentLevelID keeps the level for restarts and for the level-20 ending check.
        currentLevelID = levelID;
        // Each list only allows a feature: the weather lists allow random weather, and the minion
        // list turns the level into a boss fight.
        allowedToRain = MonsterUpAdventures.levelsThatRain.Contains(levelID);
        allowedToSnow = MonsterUpAdventures.levelsThatSnow.Contains(levelID);
        minionLair = MonsterUpAdventures.levelsMinions.Contains(levelID);
        platforms.Clear();
        // A boss level is one row of six normal platforms 96 px apart at y = 700, with no jewels
        // and no targets.
        if (minionLair)
        {
            // The boss starts 400 px above the screen at x 240, then descends to its first target
            // at (240, 50). Until it comes on-screen, scroll is still allowed to run.
            minionIsAlive = true;
            minionLife = 3;
            minionSprite = new Sprite(content.Load<Texture2D>("minions/minion" + levelID), new Vector2(240, -400), 8, 5, 4, 1f);
            SpriteAnimation animation = new SpriteAnimation("move", 0, 9, 20);
            animation.setAnimationType(SpriteAnimation.animationType.pingPong);
            minionSprite.addAnimation(animation);
            animation = new SpriteAnimation("hurt", 10, 19, 15);
            animation.setAnimationType(SpriteAnimation.animationType.pingPong);
            minionSprite.addAnimation(animation);
            minionSprite.setCurrentAnimation("move");
            minionTarget = new Vector2(240, 50);
            // Restarting the attack cycle means the first drop of a three-life boss comes after
            // 100 frames.
            minionAttackTimer = 0;
            // The order of levelsMinions fixes which boss behaviour each level gets.
            if (levelID == MonsterUpAdventures.levelsMinions[0]) minionType = MinionType.simple;
            else if (levelID == MonsterUpAdventures.levelsMinions[1]) minionType = MinionType.mirage;
            else if (levelID == MonsterUpAdventures.levelsMinions[2]) minionType = MinionType.bomber;
            else if (levelID == MonsterUpAdventures.levelsMinions[3]) minionType = MinionType.target;
            // The shield starts off, so the boss can be hit as soon as it arrives.
            minionShield = false; minionShieldTimer = 0;
            platforms.Add(new platform(platformType.normal, new Vector2(0, 700), ref normalPlatform));
            platforms.Add(new platform(platformType.normal, new Vector2(96, 700), ref normalPlatform));
            platforms.Add(new platform(platformType.normal, new Vector2(192, 700), ref normalPlatform));
            platforms.Add(new platform(platformType.normal, new Vector2(288, 700), ref normalPlatform));
            platforms.Add(new platform(platformType.normal, new Vector2(384, 700), ref normalPlatform));
            platforms.Add(new platform(platformType.normal, new Vector2(480, 700), ref normalPlatform));
        }
        else
        {
            // Two starting platforms at x 50 and 430 on y 500. They count toward totalPlatforms
            // like the others.
            platforms.Add(new platform(platformType.normal, new Vector2(50f, 500f), ref normalPlatform));
            platforms.Add(new platform(platformType.normal, new Vector2(430f, 500f), ref normalPlatform));
        }

        // The meter starts at 100 (slingShotTimerMax), not at the 1000 maximum, so heroes 7 and 8
        // need 900 more at 2 per frame, about 450 frames, before their first use.
        specialPowerMeter = slingShotTimerMax; 
        specialPowerActive = false;
        // Hero 4's platform is a normal platform whose position drawPlatforms sets each frame.
        SpecialPlatform = new platform(platformType.normal, Vector2.Zero, ref normalPlatform);
        scrollProgress = 1f;
        grassY = 0f;

        
        // Cleared for every kind of level, so boss levels start with no jewels and only get what
        // updateMinion drops.
        jewels.Clear();
        if (minionLair)
        {
            // With both targets at 0, the jewel part of the pass rule is met at once and only the
            // boss decides the outcome.
            diamondsNeeded = 0;
            rubinsNeeded = 0;
        }
        else if (multiplayer)
        {
            // A multiplayer client waits for the host's platforms; only the host generates
            // locally.
            if (!mustSync)
            {
                // 100 normal rows, 300 px apart upward from y 200; totalNormalPlatforms also
                // serves as the spacing here.
                for (int i = 0; i < 100; i++)
                {
                    platforms.Add(new platform(platformType.normal, new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, -i * totalNormalPlatforms + 200), ref normalPlatform));
                }
                // Each of 50 rows spaced 600 px gets a small spring with chance 0.2. Its X is
                // re-rolled until it lies at least 80 px from every normal platform.
                for (int i = 0; i < 50; i++)
                {
                    if (rnd.NextDouble() < 0.2)
                    {
                        float x_hj;
                        Vector2 pos_hj = Vector2.Zero;
                        bool stop_hj = true;
                        while (stop_hj)
                        {
                            x_hj = (float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX;
                            pos_hj = new Vector2(x_hj, -i * 600 + 150);
                            stop_hj = false;
                            foreach (platform p2 in platforms)
                                if (p2.getPlatformType() == platformType.normal && (p2.getSprite().getPosition() - pos_hj).Length() < 80)
                                {
                                    stop_hj = true;
                                    break;
                                }
                        }
                        platforms.Add(new platform(platformType.highJump, pos_hj, ref springSmallPlatform));
                    }
                }
                // The same 600 px rows with chance 0.2 and the same spacing rule, but large
                // springs placed 50 px higher than the small ones.
                for (int i = 0; i < 50; i++)
                {
                    if (rnd.NextDouble() < 0.2)
                    {
                        float x_hj;
                        Vector2 pos_hj = Vector2.Zero;
                        bool stop_hj = true;
                        while (stop_hj)
                        {
                            x_hj = (float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX;
                            pos_hj = new Vector2(x_hj, -i * 600 + 100);
                            stop_hj = false;
                            foreach (platform p2 in platforms)
                                if (p2.getPlatformType() == platformType.normal && (p2.getSprite().getPosition() - pos_hj).Length() < 80)
                                {
                                    stop_hj = true;
                                    break;
                                }
                        }
                        platforms.Add(new platform(platformType.higherJump, pos_hj, ref springLargePlatform));
                    }
                }
                // Breakable platforms on the same rows, another 50 px higher, with the same retry
                // rule.
                for (int i = 0; i < 50; i++)
                {
                    if (rnd.NextDouble() < 0.2)
                    {
                        float x_hj;
                        Vector2 pos_hj = Vector2.Zero;
                        bool stop_hj = true;
                        while (stop_hj)
                        {
                            x_hj = (float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX;
                            pos_hj = new Vector2(x_hj, -i * 600 + 50);
                            stop_hj = false;
                            foreach (platform p2 in platforms)
                                if (p2.getPlatformType() == platformType.normal && (p2.getSprite().getPosition() - pos_hj).Length() < 80)
                                {
                                    stop_hj = true;
                                    break;
                                }
                        }
                        platforms.Add(new platform(platformType.breakable, pos_hj, ref breakablePlatform));
                    }
                }
            }
        }
        else
        {
            // Targets grow with the level: diamonds are 10 per level up to 50 (level 3 needs 30),
            // and rubins are 1 per level up to 3.
            if (levelID < 6)
                diamondsNeeded = levelID * 10;
            else
                diamondsNeeded = 50;
            if (levelID < 3)
                rubinsNeeded = levelID;
            else
                rubinsNeeded = 3;
            // Matches the top normal platform: i = 299 gives −299×300+200 = −89,500, and scrolling
            // adds up from −89,700.
            highestPlatform = -89700f;
            // 300 normal platforms, one every 300 px upward from y = 200.
            for (int i = 0; i < totalNormalPlatforms; i++)
            {
                // Row i sits at y = −300i + 200; for example, row 10 is at −2,800. X is uniform
                // over the screen width.
                platform pl = new platform(platformType.normal, new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, -i * totalNormalPlatforms + 200), ref normalPlatform);
                // Invisible and moving chances rise with the level: level 8 gives 10% each.
                if (rnd.NextDouble() < levelID / 80f)
                    pl.setInvisible(true);
                if (rnd.NextDouble() < levelID / 80f)
                {
                    pl.setMovable(true);
                    // The move range is a random width up to 240, centred on the platform and
                    // adjusted at 0 and at 400. For example, at x 30 with width 100 the left end
                    // is −20, so the width becomes 100 − (−20) = 120 and the limits are −30..90.
                    float x_width = (float)rnd.NextDouble() * 240f;
                    float x_middle = pl.getSprite().getPosition().X;
                    if (x_middle - x_width / 2f < 0)
                        x_width -= x_middle - x_width / 2f;
                    if (x_middle + x_width / 2f > 400)
                        x_width -= x_width / 2f - (400f - x_middle);
                    pl.setMoveLimits(x_middle - x_width / 2f, x_middle + x_width / 2f);
                }
                platforms.Add(pl);
            }
            // 0..3 tokens spread across the 90,000 px climb. With 0 the loop body never runs, so
            // there is no division by zero.
            for (int tokensCount = rnd.Next(4), i = 0; i < tokensCount; i++)
                jewels.Add(new jewel(jewelType.token, new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, -i * (90000 / tokensCount) - (float)rnd.NextDouble() * 5000), ref token));
            // 120 diamonds about 735 px apart plus up to 500 px of jitter.
            for (int i = 0; i < totalDiamonds; i++)
                jewels.Add(new jewel(jewelType.diamond, new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, -i * 735 - 50 - (float)rnd.NextDouble() * 500), ref diamond));
            // 6 rubins about 14,250 px apart, the first at least 10,000 px up.
            for (int i = 0; i < totalRubins; i++)
                jewels.Add(new jewel(jewelType.rubin, new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, -i * 14250 - 10000 - (float)rnd.NextDouble() * 3000), ref rubin));
            for (int i = 0; i < totalNormalPlatforms; i++)
            {
                // Each row may add springs and spikes with chance level/60, and breakable and
                // use-once platforms with chance level/45.
                if (rnd.NextDouble() < levelID / 60f)
                {
                    float x_hj;
                    Vector2 pos_hj = Vector2.Zero;
                    bool stop_hj = true;
                    // Specials are placed at least 100 px from any normal platform. Positions are
                    // retried until one fits, with no retry limit.
                    while (stop_hj)
                    {
                        x_hj = (float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX;
                        pos_hj = new Vector2(x_hj, -i * totalNormalPlatforms + 200);
                        stop_hj = false;
                        foreach (platform p2 in platforms)
                            if (p2.getPlatformType() == platformType.normal && (p2.getSprite().getPosition() - pos_hj).Length() < 100f)
                            {
                                stop_hj = true;
                                break;
                            }
                    }
                    // Springs and spikes get the same level/80 chances to move as normal rows.
                    // Springs can also be invisible, but spikes never are.
                    platform highjump = new platform(platformType.highJump, pos_hj, ref springSmallPlatform);
                    if (rnd.NextDouble() < levelID / 80f)
                        highjump.setInvisible(true);
                    if (rnd.NextDouble() < levelID / 80f)
                    {
                        highjump.setMovable(true);
                        float x_width = (float)rnd.NextDouble() * 240f;
                        float x_middle = highjump.getSprite().getPosition().X;
                        if (x_middle - x_width / 2f < 0)
                            x_width -= x_middle - x_width / 2f;
                        if (x_middle + x_width / 2f > 400)
                            x_width -= x_width / 2f - (400f - x_middle);
                        highjump.setMoveLimits(x_middle - x_width / 2f, x_middle + x_width / 2f);
                    }
                    platforms.Add(highjump);
                }
                if (rnd.NextDouble() < levelID / 60f)
                {
                    float x_hj;
                    Vector2 pos_hj = Vector2.Zero;
                    bool stop_hj = true;
                    while (stop_hj)
                    {
                        x_hj = (float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX;
                        pos_hj = new Vector2(x_hj, -i * totalNormalPlatforms + 200);
                        stop_hj = false;
                        foreach (platform p2 in platforms)
                            if (p2.getPlatformType() == platformType.normal && (p2.getSprite().getPosition() - pos_hj).Length() < 100f)
                            {
                                stop_hj = true;
                                break;
                            }
                    }
                    platform higherjump = new platform(platformType.higherJump, pos_hj, ref springLargePlatform);
                    if (rnd.NextDouble() < levelID / 80f)
                        higherjump.setInvisible(true);
                    if (rnd.NextDouble() < levelID / 80f)
                    {
                        higherjump.setMovable(true);
                        float x_width = (float)rnd.NextDouble() * 240f;
                        float x_middle = higherjump.getSprite().getPosition().X;
                        if (x_middle - x_width / 2f < 0)
                            x_width -= x_middle - x_width / 2f;
                        if (x_middle + x_width / 2f > 400)
                            x_width -= x_width / 2f - (400f - x_middle);
                        higherjump.setMoveLimits(x_middle - x_width / 2f, x_middle + x_width / 2f);
                    }
                    platforms.Add(higherjump);
                }
                if (rnd.NextDouble() < levelID / 60f)
                {
                    float x_hj;
                    Vector2 pos_hj = Vector2.Zero;
                    bool stop_hj = true;
                    while (stop_hj)
                    {
                        x_hj = (float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX;
                        pos_hj = new Vector2(x_hj, -i * totalNormalPlatforms + 200);
                        stop_hj = false;
                        foreach (platform p2 in platforms)
                            if (p2.getPlatformType() == platformType.normal && (p2.getSprite().getPosition() - pos_hj).Length() < 100f)
                            {
                                stop_hj = true;
                                break;
                            }
                    }
                    platform deadly = new platform(platformType.deadly, pos_hj, ref spikesPlatform);
                    if (rnd.NextDouble() < levelID / 80f)
                    {
                        deadly.setMovable(true);
                        float x_width = (float)rnd.NextDouble() * 240f;
                        float x_middle = deadly.getSprite().getPosition().X;
                        if (x_middle - x_width / 2f < 0)
                            x_width -= x_middle - x_width / 2f;
                        if (x_middle + x_width / 2f > 400)
                            x_width -= x_width / 2f - (400f - x_middle);
                        deadly.setMoveLimits(x_middle - x_width / 2f, x_middle + x_width / 2f);
                    }
                    platforms.Add(deadly);
                }
                // These two skip the spacing check and sit 100 and 125 px above the row's y.
                if (rnd.NextDouble() < levelID / 45f)
                    platforms.Add(new platform(platformType.breakable, new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, -i * totalNormalPlatforms + 100), ref breakablePlatform));
                if (rnd.NextDouble() < levelID / 45f)
                    platforms.Add(new platform(platformType.useonce, new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, -i * totalNormalPlatforms + 75), ref useoncePlatformTexture));
            }
            
            // Wheel bonuses banked earlier seed this run's counts. The keys are zeroed so each
            // bonus is spent once.
            diamondsCollected = gameSettings.GetValueOrDefault<int>("game" + MonsterUpAdventures.currentSavedGame.ToString() + "Level" + levelID.ToString() + "BonusDiamonds", 0, Microsoft.Xna.Framework.Game.Activity);
            rubinsCollected = gameSettings.GetValueOrDefault<int>("game" + MonsterUpAdventures.currentSavedGame.ToString() + "Level" + levelID.ToString() + "BonusRubins", 0, Microsoft.Xna.Framework.Game.Activity);

            gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame.ToString() + "Level" + levelID.ToString() + "BonusDiamonds", 0, Microsoft.Xna.Framework.Game.Activity);
            gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame.ToString() + "Level" + levelID.ToString() + "BonusRubins", 0, Microsoft.Xna.Framework.Game.Activity);
        }
        // Everything below resets for every kind of level, including the parts the branches above
        // skip.
        wheelOffset = 450;
        progress = 0f;
        scrollY = 0;
        inGame = false;
        sync = false;
        mustSync = true;
        // The pass check and the progress bar both measure against this count, so it must be taken
        // after generation.
        totalPlatforms = platforms.Count;
        // Starting both counts equal means the remaining ratio, and therefore scrollProgress,
        // starts at exactly 1.
        currentPlatforms = totalPlatforms;
        oldPercentage = 0f;
        rubinsLost = 0;
        diamondsLost = 0;
        raining = false;
        snowing = false;
        snowTimer = 0;
        rainTimer = 0;
        paused = false;
        dead = false;
        deadTimer = 200;
        slingShotAlphaTimer = 0;
        fieldTimer = 0;
        outcomeTimer = 0;
        finalOutcome = gameOutcome.none;
        diamondIconScale = 1f;
        rubinIconScale = 1f;
        heroPosition = new Vector2(240f, 750f);
        // The hero starts at the bottom with a full jump.
        heroVelocity = new Vector2(0f, platform.initialJump);
        // The clock starts running at once, so the countdown time is included in totalGameTime.
        timerRunning = true;
        totalGameTime = 0.0;
        // 240 frames of countdown before play; the three digits cover 180 down to 0.
        countDownTimer = 240;
        scrollVector = Vector2.Zero;
    }

    private void initAccelerometer()
    {
        // The tilt is zeroed so no old reading steers the new run.
        accelState = new Vector3(0f, 0f, 0f);
        // The sensor is created once and shared through MonsterUpAdventures. Nothing in this class
        // stops it; die and restart only detach the handler.
        if (MonsterUpAdventures.accelSensor == null)
            MonsterUpAdventures.accelSensor = new Accelerometer();
        // Removed first so repeated loads never register the handler twice.
        MonsterUpAdventures.accelSensor.CurrentValueChanged -= AccelerometerReadingChanged;
        MonsterUpAdventures.accelSensor.CurrentValueChanged += AccelerometerReadingChanged;
        // Zero asks for the fastest sensor rate.
        MonsterUpAdventures.accelSensor.TimeBetweenUpdates = new TimeSpan(0L);
        // A missing or denied sensor leaves the tilt at zero instead of failing the load.
        try
        {
            MonsterUpAdventures.accelSensor.Start();
        }
        catch (AccelerometerFailedException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
    }

    /// <summary>
    /// Draws into the batch that draw has already begun; it does not call Begin or End itself.
    /// </summary>
    private void drawClouds()
    {
        // Clouds stretch with scroll speed: at 100 px per frame the scale grows by 1, capped at 2.
        var resizer = scrollVector / slingShotTimerMax;
        // Boss levels keep the clouds at their natural size.
        if (minionLair == true)
            resizer = Vector2.Zero;
        resizer.X = MathHelper.Clamp(Math.Abs(resizer.X), 0, 2f);
        resizer.Y = MathHelper.Clamp(Math.Abs(resizer.Y), 0, 2f);

        foreach (Sprite cloud in clouds1)
            cloud.draw(ref MonsterUpAdventures.spriteBatch, Vector2.One + resizer);

        foreach (Sprite cloud in clouds2)
            cloud.draw(ref MonsterUpAdventures.spriteBatch, Vector2.One + resizer);

        foreach (Sprite cloud in clouds3)
            cloud.draw(ref MonsterUpAdventures.spriteBatch, Vector2.One + resizer);
    }

    /// <summary>
    /// draw3d true skips the 2D platform sprites but still draws the weather overlays, and
    /// low-memory devices always take the 2D path. Each item gets its own Begin/End pair, so the
    /// caller must have no batch open.
    /// </summary>
    private void drawPlatforms(bool draw3d)
    {
        if (MonsterUpAdventures.lowMemoryDevice)
            draw3d = false;

        // Hero 4's platform is drawn only while the power is held and play is on. checkCollisions
        // tests the same position set here.
        if (heroID == 4 && specialPowerActive && finalOutcome == gameOutcome.none)
        {
            SpecialPlatform.getSprite().setPosition(specialPowerPosition + new Vector2(0, -100));
            if (!draw3d)
            {
                MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                SpecialPlatform.draw(ref MonsterUpAdventures.spriteBatch, false);
                MonsterUpAdventures.spriteBatch.End();
            }
        }
        foreach (platform platform in platforms)
        {
            // Platforms above −50 are off-screen and not drawn.
            if (platform.getSprite().getPosition().Y > -50)
            {
                if (platform.isInvisible())
                {
                    // Invisible platforms fade in within 400 px of the hero: at 100 px the alpha
                    // is 0.75.
                    float newAlpha = 0;
                    float newDistance = (platform.getSprite().getPosition() - heroPosition).Length();
                    if (newDistance < 400)
                        newAlpha = 1 - (newDistance / (400));
                    platform.setAlpha(newAlpha);
                }
                if (!draw3d)
                {
                    MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                    platform.draw(ref MonsterUpAdventures.spriteBatch, false);
                    MonsterUpAdventures.spriteBatch.End();
                }
                // Snow overlays follow snowTimer. At 1000, for example, the first overlay's alpha
                // is 0.8 × (1000 − 500) / 1000 = 0.4, times the platform's own alpha. Below 500
                // nothing is drawn even though the batch is opened.
                if (snowTimer > 0)
                {
                    MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                    if (snowTimer > slingShotTimerMax * 5 && snowTimer <= slingShotTimerMax * 15)
                        MonsterUpAdventures.spriteBatch.Draw(snowPlatform1, platform.getPosition() - new Vector2(snowPlatform1.Width / 2f, snowPlatform1.Height / 2f), Color.White * 0.8f * ((snowTimer - slingShotTimerMax * 5) / (slingShotTimerMax * 10)) * platform.getSprite().getAlpha());
                    else if (snowTimer > slingShotTimerMax * 15 && snowTimer <= slingShotTimerMax * 25)
                    {
                        MonsterUpAdventures.spriteBatch.Draw(snowPlatform1, platform.getPosition() - new Vector2(snowPlatform1.Width / 2f, snowPlatform1.Height / 2f), Color.White * 0.8f * (1f - ((snowTimer - slingShotTimerMax * 15) / (slingShotTimerMax * 10))) * platform.getSprite().getAlpha());
                        MonsterUpAdventures.spriteBatch.Draw(snowPlatform2, platform.getPosition() - new Vector2(snowPlatform2.Width / 2f, snowPlatform2.Height / 2f), Color.White * 0.8f * ((snowTimer - slingShotTimerMax * 15) / (slingShotTimerMax * 10)) * platform.getSprite().getAlpha());
                    }
                    MonsterUpAdventures.spriteBatch.End();
                }
                else if (raining == true)
                {
                    MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                    // The rain platform frame swaps every 50 draw calls. The counter advances per
                    // platform drawn, not per frame.
                    rainTimer++;
                    if (rainTimer > 100) rainTimer = 0;
                    if (rainTimer > 50)
                        MonsterUpAdventures.spriteBatch.Draw(rainPlatform1, platform.getPosition() - new Vector2(snowPlatform1.Width / 2f, snowPlatform1.Height / 2f + 5), Color.White * platform.getSprite().getAlpha());
                    else
                        MonsterUpAdventures.spriteBatch.Draw(rainPlatform2, platform.getPosition() - new Vector2(snowPlatform1.Width / 2f, snowPlatform1.Height / 2f + 5), Color.White * platform.getSprite().getAlpha());
                    MonsterUpAdventures.spriteBatch.End();
                }
            }
        }
    }

    /// <summary>
    /// Each jewel below y −50 gets its own Begin/End pair; drawing is skipped above that line.
    /// </summary>
    private void drawJewels(bool draw3d)
    {
        foreach (jewel ajewel in jewels)
        {
            if (ajewel.getPosition().Y > -50)
            {
                MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                if (ajewel.tag == 1)
                    ajewel.getSprite().setAlpha(0.5f);
                else
                    ajewel.getSprite().setAlpha(1f);
                ajewel.draw(ref MonsterUpAdventures.spriteBatch);
                MonsterUpAdventures.spriteBatch.End();
            }
        }
        // The token popup stays at the pickup point and fades out over about 100 frames.
        if(tokensSpriteAlpha > 0)
        {
            tokensSpriteAlpha-=0.01f;
            tokensSprite.setAlpha(tokensSpriteAlpha);
            MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
            tokensSprite.draw(ref MonsterUpAdventures.spriteBatch);
            MonsterUpAdventures.spriteBatch.End();
        }
    }

    /// <summary>
    /// Draws the top bar with jewel counts and the clock inside the caller's open batch. With
    /// openInfoPanel false it does not slide; it draws wherever draw's slide-out has left
    /// topInfoProgress.
    /// </summary>
    private void drawInfo(bool openInfoPanel)
    {
        // The top bar slides in by a thirtieth of the remaining distance each frame.
        if (topInfoProgress < 1 && openInfoPanel)
            topInfoProgress = topInfoProgress + ((1 - topInfoProgress) / 30f);
        // At progress 0 the bar sits fully above the screen at −height; at 1 its top edge is at 0.
        float yPosition = -topBackgroundTexture.Height + topBackgroundTexture.Height * topInfoProgress;
        MonsterUpAdventures.spriteBatch.Draw(topBackgroundTexture, new Vector2(0, yPosition), Color.White * 0.5f);

        if (!multiplayer)
        {
            // Only the left eighth of each jewel texture is drawn. The icon is scaled about its
            // centre so the pop grows in place.
            MonsterUpAdventures.spriteBatch.Draw(diamond, new Vector2(10, 10 + yPosition) + new Vector2(diamond.Width / 8f, diamond.Height) / 2, new Rectangle(0, 0, (int)(diamond.Width / 8f), diamond.Height), Color.White, 0f, new Vector2(diamond.Width / 8f, diamond.Height) / 2, diamondIconScale, SpriteEffects.None, 0);
            MonsterUpAdventures.spriteBatch.Draw(rubin, new Vector2(470, 10 + yPosition) + new Vector2(-rubin.Width / 8f, rubin.Height) / 2, new Rectangle(0, 0, (int)(rubin.Width / 8f), rubin.Height), Color.White, 0f, new Vector2(rubin.Width / 8f, rubin.Height) / 2, rubinIconScale, SpriteEffects.None, 0);
            // Each count is red until its target is met, then white.
            Color newColor = Color.White;
            if (diamondsCollected < diamondsNeeded)
                newColor = Color.Red;
            MonsterUpAdventures.spriteBatch.DrawString(newFont_big, diamondsCollected.ToString(), new Vector2(80, 10 + yPosition), newColor);
            if (rubinsCollected < rubinsNeeded)
                newColor = Color.Red;
            else
                newColor = Color.White;
            MonsterUpAdventures.spriteBatch.DrawString(newFont_big, rubinsCollected.ToString(), new Vector2(400 - newFont_big.MeasureString(rubinsCollected.ToString()).X, 10 + yPosition), newColor);

            // The pop-out icon scale decays back to 1 by a fiftieth of the excess each frame.
            if (diamondIconScale > 1)
                diamondIconScale -= (diamondIconScale - 1) / 50;
            if (rubinIconScale > 1)
                rubinIconScale -= (rubinIconScale - 1) / 50;

            // mm:ss comes from a DateTime built from the elapsed ticks, so past 60 minutes the
            // minutes start again from 00.
            General.drawStringCentered(new DateTime(TimeSpan.FromMilliseconds(totalGameTime).Ticks).ToString("mm:ss"), 4, 30 + yPosition, Color.White, newFont, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
        }

    }

    /// <summary>
    /// Copies heroPosition into the sprite, picks the facing from flipTimer and draws inside the
    /// open batch.
    /// </summary>
    private void drawHero()
    {
        heroSprite.setPosition(heroPosition);
        // The facing flips only after about 10 frames of the other direction, so brief jitter does
        // not flip the sprite.
        if (heroVelocity.X > 0)
        {
            flipTimer--;
            if (flipTimer < -10)
                flipTimer = -10;
        }
        else
        {
            flipTimer++;
            if (flipTimer > 10)
                flipTimer = 10;
        }
        if (flipTimer <= 0)
            heroSprite.draw(ref MonsterUpAdventures.spriteBatch);
        else
            heroSprite.draw(ref MonsterUpAdventures.spriteBatch, SpriteEffects.FlipHorizontally);
        // The opponent sprite exists only after a start or ready packet, hence the null check.
        if (multiplayer)
        {
            if (enemySprite != null) enemySprite.draw(ref MonsterUpAdventures.spriteBatch);
        }
    }

    /// <summary>
    /// Renders one frame in layers: background (through the distortion target when an effect is
    /// on), clouds, jewels, platforms, boss, field, grass, hero, boss death, front grass,
    /// slingshot, then countdown or HUD, pause, UIs and results. It also advances the slingshot,
    /// field, boss-death and warp timers and detects a pass through drawProgress.
    /// </summary>
    public override void draw(GameTime gameTime)
    {
        if (MonsterUpAdventures.lowMemoryDevice)
            MonsterUpAdventures.draw3d = false;
        // Bloom is active only during the boss death fade and switched off otherwise.
        if (minionLair) {
            if (minionDeathTimer > 0)
                MonsterUpAdventures.bloomComponent.BeginDraw();
            else
                MonsterUpAdventures.bloomComponent.Visible = false;
        }

        MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
        if (progress < 0f)
            progress = 0f;
        else if (progress > 1f)
            progress = 1f;

        // The scroll position eases by a tenth of the gap toward the fraction of platforms
        // remaining. In multiplayer it waits for sync.
        if (currentPlatforms > 0 && ((float)currentPlatforms / totalPlatforms) != scrollProgress)
            if (!multiplayer || (multiplayer && sync))
                scrollProgress = scrollProgress - ((scrollProgress - ((float)currentPlatforms / totalPlatforms)) / 10f);

        // With the field or flame effect, the background is first drawn into a render target so it
        // can be distorted.
        if ((fieldActive || flamesActive) && !MonsterUpAdventures.lowMemoryDevice)
        {
            MonsterUpAdventures.spriteBatch.End();
            // The background goes into backgroundEffect, which init sized to the scaled screen.
            MonsterUpAdventures.graphics.GraphicsDevice.SetRenderTarget(backgroundEffect);
            MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
        }

        // The background slides by 1248 px as the platforms run out. At half remaining it sits at
        // −624.
        if (minionLair == false)
            MonsterUpAdventures.spriteBatch.Draw(background, new Vector2(0, -scrollProgress * 1248), Color.White);
        else
            MonsterUpAdventures.spriteBatch.Draw(background, Vector2.Zero, Color.White);

        // On low-memory devices effects are never initialised, so the target is not used.
        if ((fieldActive || flamesActive) && !MonsterUpAdventures.lowMemoryDevice)
        {
            MonsterUpAdventures.spriteBatch.End();
            MonsterUpAdventures.graphics.GraphicsDevice.SetRenderTarget(null);
            MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
            // Distortion points are cleared and added again every frame.
            General.resetEffects();
            if (fieldActive)
            {
                // The field's distortion at the hero grows with magnetWarpTimer, up to 40 × 5 =
                // 200.
                General.applyEffect(heroPosition, magnetWarpTimer * 5);
            }
            else
            {
                // Six distortion points follow the two flame walls as they spread 400 px up and
                // down from y = 400.
                General.applyEffect(new Vector2(360, 400 - flamesProgress * 400), 20f);
                General.applyEffect(new Vector2(360, 400 + flamesProgress * 400), 20f);
                General.applyEffect(new Vector2(240, 400 + flamesProgress * 400), 20f);
                General.applyEffect(new Vector2(240, 400 - flamesProgress * 400), 20f);
                General.applyEffect(new Vector2(120, 400 - flamesProgress * 400), 20f);
                General.applyEffect(new Vector2(120, 400 + flamesProgress * 400), 20f);
            }
            General.drawEffects(backgroundEffect, MonsterUpAdventures.graphics.GraphicsDevice);
            MonsterUpAdventures.spriteBatch.Draw(backgroundEffect, Vector2.Zero, Color.White * 0.5f);
            if (fieldActive)
            {
                magnetWarpTimer++;
                if (magnetWarpTimer > 40)
                    magnetWarpTimer = 40;
            }
        }
        else
        {
            magnetWarpTimer = 0;
        }

        // Clouds are drawn in the same batch after the background, so they lie over it.
        drawClouds();

        // The batch is closed here because jewels and platforms each open their own.
        MonsterUpAdventures.spriteBatch.End();
        if (MonsterUpAdventures.draw3d)
        {
            MonsterUpAdventures.graphics.GraphicsDevice.BlendState = BlendState.Opaque;
            MonsterUpAdventures.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }

        drawJewels(MonsterUpAdventures.draw3d);

        drawPlatforms(MonsterUpAdventures.draw3d);

        // A new batch for the boss, field, grass, hero and the overlays that follow.
        MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
        // The shield blinks the boss on and off every 5 frames.
        if (minionLair && minionIsAlive && (!minionShield || (minionShieldTimer / 5) % 2 == 0)) {
            if (minionType == MinionType.mirage)
                minionSprite.setAlpha(0.5f);
            else
                minionSprite.setAlpha(1f);
            minionSprite.draw(ref MonsterUpAdventures.spriteBatch);
            // The mirage boss draws a mirrored twin. The position is flipped and flipped back so
            // the real position is unchanged.
            if (minionType == MinionType.mirage && minionDeathTimer == 0) {
                minionSprite.setPosition(new Vector2(MonsterUpAdventures.screenSizeX - minionSprite.getPosition().X, minionSprite.getPosition().Y));
                minionSprite.draw(ref MonsterUpAdventures.spriteBatch);
                minionSprite.setPosition(new Vector2(MonsterUpAdventures.screenSizeX - minionSprite.getPosition().X, minionSprite.getPosition().Y));
            }
        }
        // Two field rings around the hero, one turned 90°. Each is drawn at its own pulse scale,
        // with alpha tied to that scale so the rings fade as they shrink.
        if (fieldActive)
        {
            MonsterUpAdventures.spriteBatch.Draw(field, heroSprite.getPosition(), null, Color.White * 0.5f * fieldTimer2, MathHelper.PiOver2, new Vector2(field.Width, field.Height) / 2, fieldTimer2, SpriteEffects.None, 0);
            MonsterUpAdventures.spriteBatch.Draw(field, heroSprite.getPosition(), null, Color.White * 0.5f * fieldTimer, 0, new Vector2(field.Width, field.Height) / 2, fieldTimer, SpriteEffects.None, 0);
        }

        // Grass is drawn behind the hero here and again in front of it at half alpha after the
        // particles, until it has scrolled 40 px down.
        if (grassY < 40) {
            MonsterUpAdventures.spriteBatch.Draw(grass, new Vector2(0, 760 + grassY), Color.White);
        }
        drawHero();

        // Alpha runs 1→0 over the 50 death frames. Bloom rises as it fades, and the rays fade out
        // in the last 20 frames.
        if (finalOutcome != gameOutcome.none && minionDeathTimer > 0) {
            // The int timer is divided by the float constant 50, so the alpha falls by 0.02 per
            // frame. At 25 it is 0.5, and bloom intensity is then 2 × 0.5 = 1.
            float newAlpha = minionDeathTimer / minionDeathTimerMax;
            minionSprite.setAlpha(newAlpha);
            minionSprite.draw(ref MonsterUpAdventures.spriteBatch);
            minionDeathTimer--;
            if (minionDeathTimer > 0) {
                MonsterUpAdventures.bloomComponent.setBloomIntensity(2 * (1f - newAlpha));
                float alpha = 0.5f;
                // In the last 20 frames the rays' 0.5 alpha is scaled by timer / 16.67; at 10 it
                // is 0.5 × 0.6 = 0.3.
                if (minionDeathTimer < 20)
                    alpha = alpha * minionDeathTimer / 16.6666666f;
                // Two ray layers at scales 4.5 and 5 turn in opposite directions as the alpha
                // falls.
                MonsterUpAdventures.spriteBatch.Draw(raysTexture, minionSprite.getPosition(), null, Color.White * alpha, MathHelper.Pi * newAlpha / 5, new Vector2(raysTexture.Width, raysTexture.Height) / 2, 4.5f, SpriteEffects.None, 0);
                MonsterUpAdventures.spriteBatch.Draw(raysTexture, minionSprite.getPosition(), null, Color.White * alpha, MathHelper.TwoPi * -newAlpha / 5, new Vector2(raysTexture.Width, raysTexture.Height) / 2, 5f, SpriteEffects.None, 0);
            }
        }

        drawParticles();

        if (grassY < 40) {
            MonsterUpAdventures.spriteBatch.Draw(grass, new Vector2(0, 760 + grassY), Color.White * 0.5f);
        }

        // After a slingshot shot the timer counts down from 100. Meanwhile the meter stays empty
        // and X control blends back to the tilt; see moveHero.
        if (slingShotTimer > 1 && !slingShotActive) {
            slingShotTimer--;
            specialPowerMeter = 0;
            specialPowerActive = false;
        }

        // Hero 6's field follows the held power frame by frame, but only while alive and before
        // any outcome.
        if (heroID == 6 && finalOutcome == gameOutcome.none && deadTimer == 200)
        {
            fieldActive = specialPowerActive;
            if (fieldActive)
            {
                fieldTimer -= 0.02f;
                fieldTimer2 -= 0.01f;
                if (fieldTimer < 0.1f)
                    fieldTimer = 1f;
                if (fieldTimer2 < 0.2f)
                    fieldTimer2 = 1f;
            }
        }

        if (heroID == 5 && finalOutcome == gameOutcome.none && deadTimer == 200) {
            // The slingshot pocket is pulled only downward from the scroll line at 320 and never
            // past 700.
            float maxShotY = scrollPoint;
            // The pocket rests 40 px above the touch point. The drawn pocket follows the touch
            // only below the line at 320.
            Vector2 shotPosition = specialPowerPosition + new Vector2(0, -40);
            if (shotPosition.Y > scrollPoint) {
                maxShotY = shotPosition.Y;
                if (maxShotY > 700)
                    maxShotY = 700;
            }
            Vector2 shotOffset = new Vector2(shotPosition.X, maxShotY);
            if (specialPowerActive) {
                slingShotActive = true;
                slingShotTimer = slingShotTimerMax;
                // A hero within 40 px of the pocket is caught and held there until release.
                if ((heroPosition - shotPosition).Length() < 40 || caughtOnSlingshot) {
                    heroPosition = shotOffset;
                    heroVelocity = Vector2.Zero;
                    caughtOnSlingshot = true;
                    heroSprite.setCurrentAnimation("fall");
                }
            }
            // The slingshot fades in by 0.1 per frame and out by 0.075. A caught hero is released
            // from the pocket only once that alpha has dropped below 0.
            if (slingShotActive && slingShotAlphaTimer < 1) {
                slingShotAlphaTimer += 0.1f;
            } else if (!slingShotActive && slingShotAlphaTimer > 0) {
                slingShotAlphaTimer -= 0.075f;
                if (slingShotAlphaTimer < 0)
                    caughtOnSlingshot = false;
                if (caughtOnSlingshot)
                    shotOffset = heroPosition;
            }
            if (slingShotAlphaTimer > 0) {
                MonsterUpAdventures.spriteBatch.Draw(slingshot, new Vector2(50, scrollPoint), Color.White * 0.7f * slingShotAlphaTimer);
                MonsterUpAdventures.spriteBatch.Draw(slingshot_pocket, shotOffset - new Vector2(slingshot_pocket.Width / 2f, slingshot_pocket.Height / 2f), Color.White * 0.9f * slingShotAlphaTimer);
                // The bands run from (100, 330) to the pocket's left and right sides and on to
                // (380, 330).
                MonsterUpAdventures.line.ClearVectors();
                MonsterUpAdventures.line.AddVector(new Vector2(slingShotTimerMax, 330));
                MonsterUpAdventures.line.AddVector(new Vector2(shotOffset.X - 25, shotOffset.Y));
                MonsterUpAdventures.line.AddVector(new Vector2(shotOffset.X + 25, shotOffset.Y));
                MonsterUpAdventures.line.AddVector(new Vector2(380, 330));
                MonsterUpAdventures.line.Render(MonsterUpAdventures.spriteBatch, slingShotAlphaTimer);
            }
        }
        // Any frame without an active hero-5 power releases the slingshot.
        if (heroID != 5 || finalOutcome != gameOutcome.none || deadTimer != 200 || !specialPowerActive) {
            if (slingShotActive) {
                Vector2 shotPosition = specialPowerPosition + new Vector2(0, -40);
                if ((heroPosition - shotPosition).Length() < 40 || caughtOnSlingshot) {
                    // On release the hero is flung with vertical speed equal to a fifth of the
                    // pull below 320, and sideways toward the centre at a tenth of the offset from
                    // 240.
                    slingShotXShot = -(heroPosition.X - 240) / 10;
                    // For example, a hero held at (340, 600) gets X speed −(340 − 240)/10 = −10
                    // and Y speed −(600 − 320)/5 = −56.
                    heroVelocity = new Vector2(slingShotXShot, -(heroPosition.Y - scrollPoint) / 5);
                    heroSprite.setCurrentAnimation("rotate");
                    System.GC.Collect();
                    if (MonsterUpAdventures.SFX) bigSpringSfx.Play();
                }
            }
            slingShotActive = false;
        }
        // During the countdown only the countdown is drawn. Afterwards come the flames, the top
        // bar, the progress bar and the pass check.
        if (countDownTimer > 0)
            drawCountdown();
        else {
            if (flamesActive)
            {
                MonsterUpAdventures.spriteBatch.Draw(flamesTex, new Vector2(0, 400 - flamesProgress * 400), Color.White * (1f - flamesProgress));
                MonsterUpAdventures.spriteBatch.Draw(flamesTex, new Vector2(0, 400 + flamesProgress * 400), null, (Color.White * (1f - flamesProgress)), 0, Vector2.Zero, 1f, SpriteEffects.FlipVertically, 1f);
            }

            // Boss levels skip the top bar. Otherwise it slides in during play and slides out by a
            // twentieth per frame when paused or finished.
            if (!minionLair) {
                if (finalOutcome == gameOutcome.none && paused == false)
                    drawInfo(true);
                else {
                    if (topInfoProgress > 0f)
                        topInfoProgress -= topInfoProgress / 20;
                    drawInfo(false);
                }
            }
            // drawProgress also decides a pass, so the pass check only runs once the countdown is
            // over.
            drawText();
            drawProgress();
        }

        if (paused)
            drawPause();
        MonsterUpAdventures.spriteBatch.End();

        // UIs are drawn after the batch has ended. The power meter shows only for heroes above 1,
        // after the countdown, outside boss levels and before any outcome.
        if (paused)
            gamePauseUI.draw(MonsterUpAdventures.spriteBatch, MonsterUpAdventures.globalTransformation);
        else if (countDownTimer == 0 && !minionLair && heroID > 1 && finalOutcome == gameOutcome.none)
            inAlwaysGameUI.draw(MonsterUpAdventures.spriteBatch, MonsterUpAdventures.globalTransformation);

        // Results wait until the boss death animation has finished.
        if (finalOutcome != gameOutcome.none && minionDeathTimer == 0)
            drawOutcome();

        // The game-over buttons appear once the wheel is finished and the score sheet is past
        // frame 50.
        if (outcomeTimer > 50 && wheel_is_done) gameOverUI.draw(MonsterUpAdventures.spriteBatch, MonsterUpAdventures.globalTransformation);

        base.draw(gameTime);
    }

    /// <summary>
    /// From 240 down to 180 only the banner shows. Then three digit frames of 60 frames each fade
    /// out while growing from scale 1 to 2; at 150, for example, frame 0 has alpha 0.5 and scale
    /// 1.5. The banner fades over the last 30 frames.
    /// </summary>
    private void drawCountdown() {
        float alpha = 1f;
        if (countDownTimer < 30) {
            alpha = countDownTimer / 30f;
        }
        MonsterUpAdventures.spriteBatch.Draw(banner, new Vector2(0, 160), Color.White * alpha);
        General.drawStringCentered(levelName, 3.5f, 220, Color.White * alpha, newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);

        if (countDownTimer < 180 && countDownTimer >= 120) {
            float newAlpha = (countDownTimer - 120) / 60.0f;
            countdownSprite.setFrame(0);
            countdownSprite.setAlpha(newAlpha);
            countdownSprite.draw(ref MonsterUpAdventures.spriteBatch, new Vector2(2 - newAlpha));

        } else if (countDownTimer < 120 && countDownTimer >= 60) {
            float newAlpha = (countDownTimer - 60) / 60.0f;
            countdownSprite.setFrame(1);
            countdownSprite.setAlpha(newAlpha);
            countdownSprite.draw(ref MonsterUpAdventures.spriteBatch, new Vector2(2 - newAlpha));
        } else if (countDownTimer < 60) {
            float newAlpha = countDownTimer / 60.0f;
            countdownSprite.setFrame(2);
            countdownSprite.setAlpha(newAlpha);
            countdownSprite.draw(ref MonsterUpAdventures.spriteBatch, new Vector2(2 - newAlpha));
        }
        // The "You need N more" lines list only the targets still unmet, each with its icon,
        // stacking 50 px apart.
        if (minionLair == false)
        {
            int y = 270;
            float newAlpha = 1f;
            if (countDownTimer < 60)
                newAlpha = countDownTimer / 60f;
            if (diamondsNeeded - diamondsCollected > 0) {
                MonsterUpAdventures.spriteBatch.Draw(diamond, new Vector2(385, y + 25), new Rectangle(0, 0, diamond.Width / 8, diamond.Height), Color.White * newAlpha);
                General.drawStringCentered("You need " + (diamondsNeeded - diamondsCollected).ToString() + " more ", 4, y + 45, Color.White * newAlpha, newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
                y += 50;
            }
            if (rubinsNeeded - rubinsCollected > 0) {
                MonsterUpAdventures.spriteBatch.Draw(rubin, new Vector2(385, y + 25), new Rectangle(0, 0, rubin.Width / 8, rubin.Height), Color.White * newAlpha);
                General.drawStringCentered("You need " + (rubinsNeeded - rubinsCollected).ToString() + " more ", 4, y + 45, Color.White * newAlpha, newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
            }
        }
    }

    /// <summary>
    /// Pause panel content, drawn inside the open batch. The progress percentage is the share of
    /// platforms gone; with 150 of 600 left it is 75.
    /// </summary>
    private void drawPause() {
        MonsterUpAdventures.spriteBatch.Draw(info, Vector2.Zero, Color.White * 0.75f);
        MonsterUpAdventures.spriteBatch.Draw(pausedT, new Vector2(50, 100), Color.White);
        // A totalPlatforms of 0 would divide by zero here; initLevel always sets it from the
        // generated list.
        float percentage = (1 - ((float)currentPlatforms / totalPlatforms)) * 100f;
        (gamePauseUI.getControl("levelprogress") as UI.UIprogressBar).setProgress((int)percentage);
        (gamePauseUI.getControl("levelprogress") as UI.UIprogressBar).setVisible(!minionLair);
        MonsterUpAdventures.spriteBatch.Draw(diamond, new Vector2(100, 220), new Rectangle(0, 0, diamond.Width / 8, diamond.Height), Color.White);
        General.drawStringCentered(diamondsCollected.ToString() + "/" + diamondsNeeded.ToString(), 4, 250, Color.White, newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
        MonsterUpAdventures.spriteBatch.Draw(rubin, new Vector2(100, 270), new Rectangle(0, 0, rubin.Width / 8, rubin.Height), Color.White);
        General.drawStringCentered(rubinsCollected.ToString() + "/" + rubinsNeeded.ToString(), 4, 300, Color.White, newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
        MonsterUpAdventures.spriteBatch.Draw(clockTexture, new Vector2(100, scrollPoint), new Rectangle(0, 0, clockTexture.Width, clockTexture.Height), Color.White);
        General.drawStringCentered(new DateTime(TimeSpan.FromMilliseconds(totalGameTime).Ticks).ToString("mm:ss"), 4, 350, Color.White, newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
    }

    /// <summary>
    /// Besides drawing the side bar with a small hero, this is where levels are passed. It
    /// refreshes currentPlatforms and, on a pass, sets finalOutcome and calls endRun. In
    /// multiplayer the pass waits for sync.
    /// </summary>
    private void drawProgress() {
        Vector2 oldPosition = heroSprite.getPosition();
        currentPlatforms = platforms.Count;
        float percentage = (float)currentPlatforms / totalPlatforms;

        if (minionLair == false)  {
            // The level is passed when only 2 platforms remain, that is, all generated platforms
            // have scrolled off or been used.
            if (!multiplayer && currentPlatforms <= 2 && finalOutcome == gameOutcome.none) {
                finalOutcome = gameOutcome.passed;
                endRun();
            } else if (multiplayer && sync && currentPlatforms <= 2 && finalOutcome == gameOutcome.none) {
                finalOutcome = gameOutcome.passed;
                endRun();
            }
        } else if (!minionIsAlive && finalOutcome != gameOutcome.passed) {
            // On boss levels a dead boss passes the run. The check against passed keeps endRun
            // from repeating every frame.
            finalOutcome = gameOutcome.passed;
            endRun();
        }

        oldPercentage = 1f - percentage;
        if (minionLair == false) {
            // The bar fills from the bottom. Only the lower (1 − percentage) slice of the texture
            // is copied; with 25% of the platforms left, the bottom 75% shows.
            MonsterUpAdventures.spriteBatch.Draw(progressBar, new Rectangle(430, 50 + (int)(progressBar.Height * percentage), progressBar.Width, (int)(progressBar.Height * (1f - percentage))), new Rectangle(0, (int)(progressBar.Height * percentage), progressBar.Width, (int)(progressBar.Height * (1f - percentage))), Color.White * 0.8f);

            // The small hero at scale 0.3 rises from y 750 to 50 as platforms run out. The real
            // sprite position is restored right after.
            heroSprite.setPosition(new Vector2(455, 50 + 700f * percentage));
            heroSprite.draw(ref MonsterUpAdventures.spriteBatch, new Vector2(0.3f));

            heroSprite.setPosition(oldPosition);
        }
    }

    private void stopTimer() {
        timerRunning = false;
    }

    private void drawText() {
    }

    private void drawParticles() {
    }

    /// <summary>
    /// Per-frame logic. During the countdown only the counter runs, or the pause UI. Afterwards,
    /// unless paused, it moves the hero, updates the weather, handles collisions or the death
    /// drift, and updates jewels, particles, platforms and the boss, then the game-over UI.
    /// </summary>
    private void updateGame(GameTime gameTime) {
        // The clock runs during the countdown too, but stops while paused and after endRun.
        if (timerRunning)
            totalGameTime += gameTime.ElapsedGameTime.TotalMilliseconds;

        // Snow fades in and out at 5 per frame between 0 and 2500. drawPlatforms reads bands of
        // that range: 500..1500 fades snow in, 1500..2500 cross-fades to heavier snow.
        if (snowing) {
            snowTimer += 5;
            if (snowTimer > slingShotTimerMax * 25) snowTimer = slingShotTimerMax * 25;
        } else if (snowTimer > 0) {
            snowTimer -= 5;
            if (snowTimer < 0) snowTimer = 0;
        }

        // Weather can start at random with a chance of about 1 in 10,000 per frame, and never on a
        // level allowed neither.
        if (outcomeTimer == 0 || !paused) {
            // multiplayer makes this first branch always true, so random rain never starts in
            // multiplayer.
            if (allowedToSnow || multiplayer) {
                if (rnd.NextDouble() > 0.9999) {
                    toggleSnow(true);
                }
            } else if (allowedToRain || multiplayer) {
                if (rnd.NextDouble() > 0.9999) {
                    toggleRain(true);
                }
            }
        }

        // The flame wall runs on a fixed schedule and switches itself off after about 100 frames.
        if (flamesActive) {
            flamesProgress += 0.03f;
            if (flamesProgress > 3) {
                flamesProgress = 0;
                flamesActive = false;
            }
        }
        
        // Banner ads are hidden during the countdown's hero zone near the bottom, from 700 to 850,
        // so they do not cover the landing area.
        drawAds = !paused && !(heroPosition.Y > 700 && heroPosition.Y < 850 && finalOutcome == gameOutcome.none);
        // During the countdown no game logic runs, and the pause UI is the only input handled.
        if (countDownTimer > 0) {
            if (!paused)
            {
                countDownTimer--;
            }
            else
            {
                gamePauseUI.update(gameTC);
            }
        } else {
            if (!paused) {
                // At 501 the score screen is frozen and the world stops updating.
                if (outcomeTimer < 501) {
                    // moveHero also scrolls the world, so the collision tests below see the
                    // scrolled positions.
                    moveHero();

                    heroSprite.update(gameTime);

                    if (raining == true)
                        updateRain();
                    if (snowing == true)
                        updateSnow();

                    if (!dead) {
                        // While the slingshot is drawn back, collisions are skipped so the hero is
                        // not knocked off it.
                        if (!slingShotActive)
                            checkCollisions();
                    } else {
                        // After death the view drifts down for a failure and up for a pass, at 1
                        // px per frame up to 40.
                        if (finalOutcome == gameOutcome.failed) {
                            if (scrollVector.Y > -40)
                                scrollVector.Y--;
                        } else {
                            if (scrollVector.Y < 40)
                                scrollVector.Y++;
                        }
                        // Without an outcome set by the caller, running out the 200-frame death
                        // timer marks the run as failed.
                        if (deadTimer == 0) {
                            if (finalOutcome == gameOutcome.none)
                                finalOutcome = gameOutcome.failed;
                        } else
                            deadTimer--;
                    }

                    // Jewels, particles and platforms keep updating after death, so bombs keep
                    // falling and platforms keep moving during the death drift.
                    updateJewels(gameTime);
                    updateParticles(gameTime);
                    updatePlatforms(gameTime);
                    if (minionLair) updateMinion(gameTime); 
                    // manageTouch uses gameTC from the previous frame, which is refreshed only
                    // below.
                    manageTouch();
                }

                // The game-over UI becomes active once the wheel is finished and the sheet is past
                // frame 50.
                if (outcomeTimer > 50 && wheel_is_done) gameOverUI.update(gameTC);
            } else {
                gamePauseUI.update(gameTC);
            }
        }
        // Touches are sampled after the UI update, so controls see the previous frame's state.
        gameTC = TouchPanel.GetState();
        // Kept in step with the list after this frame's removals.
        currentPlatforms = platforms.Count;
    }

    /// <summary>
    /// On about one frame in five, a snow particle is added somewhere across the width, up to a
    /// screen height above the top.
    /// </summary>
    private void updateSnow() {
        if (rnd.NextDouble() > 0.8)
            snowParticleSystem.AddParticles(new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, -(float)rnd.NextDouble() * MonsterUpAdventures.screenSizeY), new Vector2((float)rnd.NextDouble() * 5 + 5, 40));
    }

    /// <summary>
    /// Rain adds a particle on about 60% of frames, falling straight down at 100.
    /// </summary>
    private void updateRain() {
        if (rnd.NextDouble() > 0.4)
            rainParticleSystem.AddParticles(new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, -(float)rnd.NextDouble() * MonsterUpAdventures.screenSizeY), new Vector2(0, slingShotTimerMax), 0f);
    }

    /// <summary>
    /// Each layer moves by its share of the scroll and stretches with its speed. Clouds that leave
    /// the band between −200 and about 900–1000 are moved back across it; a clouds1 cloud at y 910,
    /// for example, moves to −90. In dynamic single-player mode they also wrap sideways.
    /// </summary>
    private void updateClouds(Vector2 scrollV) {
        foreach (Sprite cloud in clouds1) {
            cloud.move(scrollV * 0.2f);
            cloud.setScale(1, 1 + scrollV.Y / 20);
            if (cloud.getPosition().Y > 900)
                cloud.move(new Vector2(0, -1000));
            else if (cloud.getPosition().Y < -200)
                cloud.move(new Vector2(0, 1100));
            if (MonsterUpAdventures.dynamic && !multiplayer && !minionLair) {
                if (cloud.getPosition().X < -200)
                    cloud.setPosition(cloud.getPosition() + new Vector2(900f, 0));
                else if (cloud.getPosition().X > 900)
                    cloud.setPosition(cloud.getPosition() + new Vector2(-1100, 0));
            }
        }
        foreach (Sprite cloud in clouds2) {
            cloud.move(scrollV * 0.4f);
            cloud.setScale(1, 1 + scrollV.Y / 10);
            if (cloud.getPosition().Y > 1000)
                cloud.move(new Vector2(0, -1050));
            else if (cloud.getPosition().Y < -200)
                cloud.move(new Vector2(0, 1100));
            if (MonsterUpAdventures.dynamic && !multiplayer && !minionLair) {
                if (cloud.getPosition().X < -200)
                    cloud.setPosition(cloud.getPosition() + new Vector2(900f, 0));
                else if (cloud.getPosition().X > 900)
                    cloud.setPosition(cloud.getPosition() + new Vector2(-1100, 0));
            }
        }
        foreach (Sprite cloud in clouds3) {
            cloud.move(scrollV * 0.6f);
            cloud.setScale(1, 1 + scrollV.Y / 5);
            if (cloud.getPosition().Y > 1000)
                cloud.move(new Vector2(0, -1100));
            else if (cloud.getPosition().Y < -200)
                cloud.move(new Vector2(0, 1100));
            if (MonsterUpAdventures.dynamic && !multiplayer && !minionLair) {
                if (cloud.getPosition().X < -200)
                    cloud.setPosition(cloud.getPosition() + new Vector2(900f, 0));
                else if (cloud.getPosition().X > 900)
                    cloud.setPosition(cloud.getPosition() + new Vector2(-1100, 0));
            }
        }
    }

    /// <summary>
    /// Per-frame boss logic: advance the attack cycle and shield, pick a new target or make drops
    /// by type, then steer toward the target.
    /// </summary>
    private void updateMinion(GameTime gameTime) {
        // A dead boss stops moving and attacking entirely.
        if (minionLife == 0) return;
        // The counter advances even while shielded; the shield only blocks the drop itself.
        minionAttackTimer++;
        if (minionShieldTimer > 0) {
            minionShieldTimer--;
            if (minionShieldTimer == 0) {
                minionShield = false;
                minionSprite.setCurrentAnimation("move");
            }
        }
        switch (minionType)
        {
            case MinionType.simple:
                // Targets are re-picked only once the boss has reached the last one exactly.
                // Movement snaps to it within 5 px.
                if (minionSprite.getPosition() == minionTarget)
                {
                    // The simple boss mostly roams along y 100, and one time in five dives to a
                    // bottom corner at (50, 750) or (430, 750).
                    if (rnd.NextDouble() < 0.8)
                        minionTarget = new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, slingShotTimerMax);
                    else
                        minionTarget = rnd.NextDouble() < 0.5 ? new Vector2(50, 750) : new Vector2(430, 750);
                }
                break;
            case MinionType.mirage:
                if (minionSprite.getPosition() == minionTarget)
                {
                    // The mirage boss moves along one axis at a time, keeping the other coordinate
                    // of its last target, and dives to a corner one time in five.
                    if (rnd.NextDouble() < 0.8)
                        minionTarget = rnd.NextDouble() < 0.5 ? new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, minionTarget.Y) : new Vector2(minionTarget.X, (float)rnd.NextDouble() * MonsterUpAdventures.screenSizeY);
                    else
                        minionTarget = rnd.NextDouble() < 0.5 ? new Vector2(50, 750) : new Vector2(430, 750);
                }
                break;
            case MinionType.target:
                if (minionSprite.getPosition() == minionTarget)
                    minionTarget = new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, slingShotTimerMax);
                // Three lives drop a bomb every 100 frames. At 2 lives they also drop at frame 66,
                // and at 1 life also at frame 33, because the counter resets at 100.
                if ((minionAttackTimer == 100 && minionLife <= 3) || (minionAttackTimer == 66 && minionLife <= 2) || (minionAttackTimer == 33 && minionLife == 1))
                {
                    // No drops while the boss is off-screen above or shielded.
                    if (minionSprite.getPosition().Y > 0 && !minionShield)
                    {
                        if (MonsterUpAdventures.SFX) minionDropBombSfx.Play();
                        jewel obomb;
                        // About one bomb in five is the kickable kind (tag 1), drawn half
                        // transparent.
                        if (rnd.NextDouble() >= 0.8)
                        {
                            obomb = new jewel(jewelType.bomb, minionSprite.getPosition(), ref bomb2);
                            obomb.tag = 1;
                        }
                        else
                        {
                            obomb = new jewel(jewelType.bomb, minionSprite.getPosition(), ref bomb);
                        }
                        // Drops are thrown upward at 3 px per frame with X in −2.5..2.5. The
                        // gravity loop below adds 0.1 per frame, so a drop peaks after 30 frames.
                        obomb.setVelocity(new Vector2((float)(rnd.NextDouble() * 5 - 2.5), -3));
                        jewels.Add(obomb);
                    }
                }
                // Gravity of 0.1 per frame for every jewel, including dropped bombs, applies only
                // on these two boss types.
                foreach (jewel ajew in jewels)
                    ajew.setVelocity(ajew.getVelocity() + new Vector2(0, 0.1f));
                break;
            case MinionType.bomber:
                if (minionSprite.getPosition() == minionTarget)
                    minionTarget = new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, slingShotTimerMax);
                if ((minionAttackTimer == 100 && minionLife <= 3) || (minionAttackTimer == 66 && minionLife <= 2) || (minionAttackTimer == 33 && minionLife == 1))
                {
                    if (minionSprite.getPosition().Y > 0 && !minionShield)
                    {
                        if (MonsterUpAdventures.SFX) minionDropBombSfx.Play();
                        // Nine drops in ten are plain bombs and the tenth is a diamond, which
                        // hurts this boss when the hero catches it.
                        if (rnd.NextDouble() < 0.9)
                        {
                            jewel obomb = new jewel(jewelType.bomb, minionSprite.getPosition(), ref bomb);
                            obomb.setVelocity(new Vector2((float)(rnd.NextDouble() * 5 - 2.5), -3));
                            jewels.Add(obomb);
                        }
                        else
                        {
                            jewel odiamond = new jewel(jewelType.diamond, minionSprite.getPosition(), ref diamond);
                            odiamond.setVelocity(new Vector2((float)(rnd.NextDouble() * 5 - 2.5), -3));
                            jewels.Add(odiamond);
                        }
                    }
                }
                foreach (jewel ajew in jewels)
                    ajew.setVelocity(ajew.getVelocity() + new Vector2(0, 0.1f));
                break;
        }
        // Reset after the switch so that 100 occurs once per cycle.
        if (minionAttackTimer == 100) minionAttackTimer = 0;

        minionSprite.update(gameTime);
        Vector2 direction = minionTarget - minionSprite.getPosition();
        // The boss accelerates toward its target with steps of a fifth of the direction. Each axis
        // is capped at 5 times the unit direction. Within 5 px it snaps to the target, which makes
        // the equality checks above succeed.
        if (direction.Length() > 5)
        {

            // After Normalize, direction is a unit vector, so each step adds at most 0.2 to each
            // axis.
            direction.Normalize();
            minionVelocity = minionVelocity + (direction / 5);
            // The cap applies only in the direction of the target. Heading right with unit x 0.6,
            // for example, X speed is capped at 0.6 × 5 = 3.
            if ((direction.X > 0 && minionVelocity.X > direction.X * 5) || (direction.X < 0 && minionVelocity.X < direction.X * 5)) minionVelocity.X = direction.X * 5;
            if ((direction.Y > 0 && minionVelocity.Y > direction.Y * 5) || (direction.Y < 0 && minionVelocity.Y < direction.Y * 5)) minionVelocity.Y = direction.Y * 5;
            minionSprite.move(minionVelocity);
        } else
            minionSprite.setPosition(minionTarget);
    }

    /// <summary>
    /// Only platforms below the top edge (y &gt; 0) update. After snow has started to fade out (not
    /// snowing, timer above 500), they also shed drip particles with a 2.5% chance each per frame.
    /// </summary>
    private void updatePlatforms(GameTime gameTime) {
        // moveHero never sets slowMotionAdjust back to 1, so this reset is what ends hero 3's slow
        // motion.
        slowMotionAdjust = 1;
        if (heroID == 3 && specialPowerActive)
            slowMotionAdjust = 2;
        foreach (platform platform in platforms) {
            if (platform.getSprite().getPosition().Y > 0) {
                platform.update(gameTime, slowMotionAdjust);
                if (!snowing && snowTimer > 500 && rnd.NextDouble() > 0.975f)
                    rainParticleSystem.AddParticles(platform.getPosition() + new Vector2((float)(rnd.NextDouble() * platform.getSprite().getSize().X / 2f - rnd.NextDouble() * platform.getSprite().getSize().X / 2f), (float)(rnd.NextDouble() * platform.getSprite().getSize().Y / 2 - rnd.NextDouble() * platform.getSprite().getSize().Y / 2)), Vector2.Zero, 0f);
            }
        }
    }

    /// <summary>
    /// Only the snow particles are nudged sideways, by up to ±0.2.
    /// </summary>
    private void updateParticles(GameTime gameTime) {
        snowParticleSystem.MoveParticlesRandom(-.2f, .2f, 0, 0, ref rnd, true);
    }

    /// <summary>
    /// While the field is on, each jewel within 500 px is pulled toward the hero by 500 / distance
    /// px per frame: 5 px at 100 px away, 1 px at 500.
    /// </summary>
    private void updateJewels(GameTime gameTime) {
        foreach (jewel ajewel in jewels) {
            ajewel.update(gameTime);
            if (fieldActive) {

                if ((heroSprite.getPosition() - ajewel.getPosition()).Length() < 500) {
                    Vector2 pull = heroSprite.getPosition() - ajewel.getPosition();
                    pull.Normalize();
                    pull = pull * 500;
                    pull = pull / (heroSprite.getPosition() - ajewel.getPosition()).Length();
                    ajewel.move(pull);
                }
            }
        }
    }

    /// <summary>
    /// Uses last frame's touches for the powers, then updates the meter and its fading bar, then
    /// consumes pending Flick gestures for the wheel. Boss levels ignore touch for powers, but the
    /// meter still refills.
    /// </summary>
    private void manageTouch() {
        int cnt = 0;
        // Cleared each frame, so a power is active only while a finger stays down.
        specialPowerActive = false;
        foreach (TouchLocation tl in gameTC)
        {
            // Touch points are mapped from screen pixels to game space by undoing the global scale
            // and the horizontal viewport offset.
            Vector2 tlPosition = new Vector2(tl.Position.X / MonsterUpAdventures.globalTransformation.M11, tl.Position.Y / MonsterUpAdventures.globalTransformation.M22);
            // For example, at scale 1.5 with viewport X 120, a touch at (360, 600) maps to (240 −
            // 60, 400) = (180, 400).
            tlPosition -= new Vector2(MonsterUpAdventures.gameViewport.X / 2f, 0);
            // Only the first touch point drives the powers.
            if (cnt == 0) {
                if (!minionLair) {
                    if (tl.State == TouchLocationState.Pressed || tl.State == TouchLocationState.Moved) {
                        // specialPowerActive was cleared just above, so for the first touch only
                        // deadTimer matters.
                        if (deadTimer > 0 && specialPowerActive == false) {
                            // Hero 8 needs a full meter. It removes every deadly and breakable
                            // platform within 3000 px and starts the flame wall.
                            if (heroID == 8 && specialPowerMeter == specialPowerMeterMax) {
                                specialPowerMeter = 0;
                                getJewelParticleSystem.AddParticles(heroPosition, Vector2.Zero);
                                getJewelParticleSystem.AddParticles(heroPosition, Vector2.Zero);
                                getJewelParticleSystem.AddParticles(heroPosition, Vector2.Zero);
                                // Walked backwards because platforms are removed inside the loop.
                                for (int i = platforms.Count - 1; i >= 0; i--) {
                                    platform aplatform = platforms[i];
                                    if (aplatform.getPlatformType() == platformType.deadly || aplatform.getPlatformType() == platformType.breakable) {
                                        float distance = (aplatform.getSprite().getPosition() - heroPosition).Length();
                                        if (distance < 3000) {
                                            getJewelParticleSystem.AddParticles(aplatform.getPosition(), Vector2.Zero);
                                            platforms.RemoveAt(i);
                                        }
                                    }
                                }
                                if (MonsterUpAdventures.SFX) teleportSfx.Play();
                                flamesActive = true;
                            }
                            // Hero 7 teleports to the touch point once per full meter. Other
                            // heroes use a held power positioned at the touch.
                            if (heroID == 7) {
                                if (specialPowerMeter == specialPowerMeterMax) {
                                    specialPowerMeter = 0;
                                    getJewelParticleSystem.AddParticles(heroPosition, Vector2.Zero);
                                    // The hero keeps its velocity through the teleport. The meter
                                    // bar is shown again at 0.8.
                                    heroPosition = tlPosition;
                                    heroSprite.setPosition(heroPosition);
                                    getJewelParticleSystem.AddParticles(heroPosition, Vector2.Zero);
                                    (inAlwaysGameUI.getControl("specialpowermeter") as UI.UIprogressBar).setAlpha(0.8f);
                                    if (MonsterUpAdventures.SFX) teleportSfx.Play();
                                }
                            } else {
                                // Hero 8 also reaches this branch after firing, but with its meter
                                // at 0 the drain step below switches it off again in the same
                                // frame.
                                specialPowerActive = true;
                                specialPowerPosition = tlPosition;
                                // While held, the bar fades in by 0.1 per frame up to 0.8.
                                if ((inAlwaysGameUI.getControl("specialpowermeter") as UI.UIprogressBar).getAlpha() < 0.8f)
                                    (inAlwaysGameUI.getControl("specialpowermeter") as UI.UIprogressBar).setAlpha((inAlwaysGameUI.getControl("specialpowermeter") as UI.UIprogressBar).getAlpha() + 0.1f);
                                else
                                    (inAlwaysGameUI.getControl("specialpowermeter") as UI.UIprogressBar).setAlpha(0.8f);
                            }
                        }
                    }
                }
            }
            cnt++;
        }
        // The meter drains 5 per frame while held and refills 2 per frame otherwise. A full 1000
        // lasts 200 frames and refills in 500.
        if (specialPowerActive) {
            // The drain can go below 0 by less than 5 for one frame; the next held frame clamps it
            // to 0 and ends the power.
            if (specialPowerMeter > 0)
                specialPowerMeter -= specialPowerUseRate;
            else {
                specialPowerMeter = 0;
                specialPowerActive = false;
            }
        } else {
            if (specialPowerMeter < specialPowerMeterMax)
                specialPowerMeter += specialPowerRechargeRate;
            else
                specialPowerMeter = specialPowerMeterMax;
        }
        (inAlwaysGameUI.getControl("specialpowermeter") as UI.UIprogressBar).setProgress((int)specialPowerMeter);
        // At full, the bar fades by 0.05 per frame until hidden; a new hold brings it back.
        if (specialPowerMeter == specialPowerMeterMax && (inAlwaysGameUI.getControl("specialpowermeter") as UI.UIprogressBar).getAlpha() > 0) {
            var progressBar = (inAlwaysGameUI.getControl("specialpowermeter") as UI.UIprogressBar);
            progressBar?.setAlpha(progressBar.getAlpha() - 0.05f);
        }
        // Gestures are enabled only by endRun and the wheel, so during play this loop finds none.
        while (TouchPanel.IsGestureAvailable) {
            var gesture = TouchPanel.ReadGesture();
            var gestureType = gesture.GestureType;
            switch (gestureType) {
                case GestureType.Flick:
                    // Only a Flick with horizontal movement spins the wheel; its Delta.X sets the
                    // speed.
                    if (gesture.Delta.X != 0) {
                        wheel_rotate_speed = gesture.Delta.X;
                        // Forward speeds are forced into a 500..2000 range: below 100 they become
                        // 500..1700, above 2000 they become 1000..2000. Backward speeds are
                        // mirrored. A weak or huge flick still gives a full spin.
                        if (wheel_rotate_speed > 0) {
                            if (wheel_rotate_speed < slingShotTimerMax)
                                wheel_rotate_speed = 500 + (float)rnd.NextDouble() * 1200;
                            else if (wheel_rotate_speed > 2000)
                                wheel_rotate_speed = 1000 + (float)rnd.NextDouble() * 1000;
                        } else {
                            if (wheel_rotate_speed > -100)
                                wheel_rotate_speed = -500 - (float)rnd.NextDouble() * 1200;
                            else if (wheel_rotate_speed < -2000)
                                wheel_rotate_speed = -1000 - (float)rnd.NextDouble() * 1000;
                        }
                        // Switching gestures to Tap blocks a second spin until the current one
                        // ends and re-arms Flick.
                        TouchPanel.EnabledGestures = GestureType.Tap;
                    }
                    break;
            }

        }
    }

    private void toggleSnow(bool notifyOthers) {
        // Snow cannot toggle mid-fade. The timer must be at 0 or at its 2500 cap.
        if (snowTimer > 0 && snowTimer < 25 * slingShotTimerMax)
            return;
        snowing = !snowing;
        if (snowing)
            snowTimer = 0;
    }

    /// <summary>
    /// Flips rain and restarts the drip frame counter. Rain has no fade, so unlike snow it can
    /// toggle at any time.
    /// </summary>
    private void toggleRain(bool notifyOthers) {
        rainTimer = 0;
        raining = !raining;
    }

    /// <summary>
    /// Handles the boss, then jewels, then platforms. Boss contact and pickups are tested every
    /// frame, but platforms only while the hero is falling (Y velocity above 0), so rising through
    /// a platform never lands on it.
    /// </summary>
    private void checkCollisions() {
        if (dead)
            return;
        if (minionLair)
        {
            // A shielded boss ignores contact entirely, so the hero passes through it.
            if (heroSprite.collides(minionSprite) && !minionShield)
            {
                // The boss is hit only within two thirds of its width. It takes damage only when
                // the hero is above it and falling; any other contact kills the hero.
                if ((heroSprite.getPosition() - minionSprite.getPosition()).Length() < minionSprite.getSize().X * 0.66f)
                {
                    if (heroSprite.getPosition().Y < minionSprite.getPosition().Y && heroVelocity.Y > 0)
                    {
                        getJewelParticleSystem.AddParticles(heroPosition, Vector2.Zero);
                        minionLife--;
                        if (MonsterUpAdventures.SFX) minionHitSfx.Play();
                        // A surviving boss retreats to the top and gets 150 frames of shield,
                        // during which neither contact nor bombs register.
                        if (minionLife > 0)
                        {
                            minionTarget = new Vector2(240, slingShotTimerMax);
                            minionShield = true;
                            minionShieldTimer = 150;
                            minionSprite.setCurrentAnimation("hurt");
                        }
                        else
                        {
                            minionIsAlive = false;
                            // Fifty frames of the death fade with bloom; drawOutcome waits until
                            // this reaches zero.
                            minionDeathTimer = 50;
                            MonsterUpAdventures.bloomComponent.Visible = true;
                        }
                    }
                    else
                    {
                        skullsParticleSystem.AddParticles(heroPosition, Vector2.Zero);
                        inGame = false;
                        finalOutcome = gameOutcome.failed;
                        endRun();
                        if (MonsterUpAdventures.SFX) fallSfx.Play();
                    }
                    // Any counted contact, hit or fatal, bounces the hero with
                    // platform.initialJump.
                    heroVelocity.Y = platform.initialJump;
                }
            }
        }
        // Walked backwards because bombs and collected jewels are removed inside the loop.
        for (int i = jewels.Count - 1; i >= 0; i--)
        {
            jewel ajewel = jewels[i];
            if (minionLair)
            {
                // Each bomb shows a lit fuse, adding a particle on about 60% of frames.
                if (ajewel.getJewelType() == jewelType.bomb && rnd.NextDouble() > 0.4)
                    bombFuseParticleSystem.AddParticles(ajewel.getSprite().getPosition() + (new Vector2(5, -25)), Vector2.Zero);
                // Bomb tags: 0 kills on touch, 1 can be kicked, 2 has been kicked and hurts the
                // boss, 3 is spent. A tag-2 bomb stays in the list until it hits the boss.
                if (ajewel.getJewelType() == jewelType.bomb && ajewel.tag == 2 && ajewel.getSprite().collides(minionSprite))
                {
                    ajewel.tag = 3;
                    minionLife--;
                    if (MonsterUpAdventures.SFX) minionHitSfx.Play();
                    if (minionLife > 0)
                    {
                        minionShield = true;
                        minionShieldTimer = 100;
                        minionSprite.setCurrentAnimation("hurt");
                    }
                    else
                    {
                        minionIsAlive = false;
                        minionDeathTimer = 50;
                        MonsterUpAdventures.bloomComponent.Visible = true;
                    }
                    getJewelParticleSystem.AddParticles(ajewel.getSprite().getPosition(), Vector2.Zero);
                    jewels.RemoveAt(i);
                }
            }
            // This reads the element fetched before any RemoveAt above. A bomb just spent on the
            // boss is tagged 3, so it is skipped here.
            if (ajewel.tag != 3)
            {
                if (ajewel.getSprite().collides(heroSprite))
                {
                    // Kicked bombs add no pickup sparkle when touched again.
                    if (ajewel.tag < 2) getJewelParticleSystem.AddParticles(ajewel.getSprite().getPosition(), Vector2.Zero);
                    if (ajewel.getJewelType() == jewelType.diamond)
                    {
                        if (MonsterUpAdventures.SFX) diamondSfx.Play();
                        diamondsCollected++;
                        // The bomber boss is hurt by catching the diamonds it sometimes drops.
                        if (minionLair && minionType == MinionType.bomber)
                        {
                            minionLife--;
                            if (MonsterUpAdventures.SFX) minionHitSfx.Play();
                            if (minionLife > 0)
                            {
                                minionShield = true;
                                minionShieldTimer = 100;
                                minionSprite.setCurrentAnimation("hurt");
                            }
                            else
                            {
                                minionIsAlive = false;
                                minionDeathTimer = 50;
                                MonsterUpAdventures.bloomComponent.Visible = true;
                            }
                        }
                        // Equality, not ≥, so the completion burst and sound fire once when the
                        // target is reached.
                        if (diamondsCollected == diamondsNeeded)
                        {
                            getJewelParticleSystem.AddParticles(new Vector2(50f, 25f), Vector2.Zero);
                            diamondIconScale = 3f;
                            if (MonsterUpAdventures.SFX)
                                diamondCompleteSfx.Play();
                        }
                    }
                    else if (ajewel.getJewelType() == jewelType.rubin)
                    {
                        if (MonsterUpAdventures.SFX) rubinSfx.Play();
                        rubinsCollected++;
                        if (rubinsCollected == rubinsNeeded)
                        {
                            getJewelParticleSystem.AddParticles(new Vector2(470f, 25f), Vector2.Zero);
                            rubinIconScale = 3f;
                            if (MonsterUpAdventures.SFX)
                                rubinsCompleteSfx.Play();
                        }
                    }
                    else if (ajewel.getJewelType() == jewelType.token)
                    {
                        // The popup sprite jumps to the pickup point and shows the frame for the
                        // new token count.
                        tokensCollected++;
                        tokensSprite.setPosition(ajewel.getPosition());
                        tokensSpriteAlpha = 1f;
                        // Frame index is tokens−1. The tokens sheet has 3 frames, matching at most
                        // 3 placed tokens.
                        tokensSprite.setFrame(tokensCollected - 1);
                        if (MonsterUpAdventures.SFX)
                            tokenSfx.Play();
                    }
                    else if (ajewel.getJewelType() == jewelType.bomb)
                    {
                        if (ajewel.tag == 0)
                        {
                            skullsParticleSystem.AddParticles(heroPosition, Vector2.Zero);
                            inGame = false;
                            finalOutcome = gameOutcome.failed;
                            endRun();
                            if (MonsterUpAdventures.SFX) fallSfx.Play();
                        }
                        else if (ajewel.tag == 1)
                        {
                            // Kicking a tag-1 bomb gives it the hero's velocity and rebounds the
                            // hero with half the vertical speed, reversed.
                            ajewel.setVelocity(new Vector2(heroVelocity.X, heroVelocity.Y));
                            heroVelocity = new Vector2(-heroVelocity.X, -heroVelocity.Y / 2);
                            ajewel.tag = 2;
                        }
                    }
                    // Every other touched jewel is consumed, but a kicked bomb stays alive to hit
                    // the boss.
                    if (ajewel.tag != 2)
                        jewels.RemoveAt(i);
                }
            }
        }

        // Cleared each frame; checkPlatform sets it again only if hero 2 is still standing on a
        // fixed platform.
        blockScroll = false;
        if (heroVelocity.Y > 0) {
            // Falling faster than 15 per frame switches to the fall animation.
            if (heroVelocity.Y > 15f && !dead)
                heroSprite.setCurrentAnimation("fall");
            // Platforms are walked backwards so that RemoveAt keeps the remaining indices valid.
            for (int i = (platforms.Count - 1); i >= 0; i--) {
                platform aplatform = platforms[i];
                if (checkPlatform(aplatform)) {
                    platforms.RemoveAt(i);
                }
            }

            // Hero 4 bounces on a platform it places itself. One bounce empties the whole meter.
            if (specialPowerActive && heroID == 4 && finalOutcome == gameOutcome.none) {
                float oldVelocityY = heroVelocity.Y;
                // Its return value is ignored, so the special platform is never removed.
                checkPlatform(SpecialPlatform);
                // A sign change from falling to rising means the special platform was just used.
                if (heroVelocity.Y < 0 && oldVelocityY > 0) {
                    specialPowerMeter = 0;
                    specialPowerActive = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when a breakable or use-once platform was just landed on; every other
    /// landing changes the hero and returns false. Platforms at or above the top edge (y ≤ 0) are
    /// ignored.
    /// </summary>
    private bool checkPlatform(platform pl) {
        if (pl.getSprite().getPosition().Y > 0) {
            if (pl.getSprite().collides(heroSprite)) {
                // A platform is landed on only from above, within 50 px below its centre and
                // within ±70 px horizontally. The hero is placed 40 px above the platform centre.
                if (heroPosition.Y < pl.getSprite().getPosition().Y + 50f) {
                    if (heroPosition.X > pl.getSprite().getPosition().X - 70f) {
                        if (heroPosition.X < pl.getSprite().getPosition().X + 70f) {
                            heroPosition = new Vector2(heroSprite.getPosition().X, pl.getSprite().getPosition().Y - 40f);
                            // Breakable platforms do not move the sprite itself. They vanish this
                            // frame because the method returns true.
                            if (pl.getPlatformType() != platformType.breakable) {
                                heroSprite.setPosition(heroPosition);
                            }

                            // Hero 2's power lets the hero stand still on a platform: it blocks
                            // scrolling and bounces. On a moving platform, the hero is pulled a
                            // fifth of the way to its centre each frame so it rides along.
                            if ((heroID == 2 && specialPowerActive) && pl.getPlatformType() != platformType.breakable) {
                                blockScroll = true;
                                if (pl.isMovable()) {
                                    heroPosition = new Vector2(heroSprite.getPosition().X - (heroSprite.getPosition().X - pl.getSprite().getPosition().X) / 5f, pl.getSprite().getPosition().Y - 40f);
                                    heroSprite.setPosition(heroPosition);
                                    heroVelocity.Y = 0;
                                    blockScroll = false;
                                }
                            } else {
                                // pushSpring runs for every type landed on normally, and the new
                                // vertical speed comes from the platform's own jump force.
                                pl.pushSpring();
                                // Snow steps puff to both sides of the feet once snowTimer passes
                                // 1000.
                                if (snowTimer > slingShotTimerMax * 10) {
                                    snowStepParticleSystem.setAngles(-60, 0);
                                    snowStepParticleSystem.AddParticles(heroPosition + new Vector2(0, 15), Vector2.Zero);
                                    snowStepParticleSystem.setAngles(180, 240);
                                    snowStepParticleSystem.AddParticles(heroPosition + new Vector2(0, 15), Vector2.Zero);
                                }
                                // A jump force of zero keeps the current vertical velocity.
                                if (pl.getJumpForce() != 0)
                                    heroVelocity.Y = pl.getJumpForce();
                                // Boost particles are thrown with twice the new velocity.
                                boostParticleSystem.AddParticles(heroPosition + new Vector2(0, 25f), heroVelocity * 2);
                                if (pl.getPlatformType() == platformType.normal) {
                                    if (MonsterUpAdventures.SFX) jumpSfx.Play();
                                    heroSprite.setCurrentAnimation("jump");
                                } else if (pl.getPlatformType() == platformType.breakable || pl.getPlatformType() == platformType.useonce) {
                                    cloudPuffParticleSystem.AddParticles(pl.getSprite().getPosition() + new Vector2(-30f, 0), Vector2.Zero);
                                    cloudPuffParticleSystem.AddParticles(pl.getSprite().getPosition(), Vector2.Zero);
                                    cloudPuffParticleSystem.AddParticles(pl.getSprite().getPosition() - new Vector2(-30f, 0), Vector2.Zero);
                                    if (MonsterUpAdventures.SFX) explosionSfx.Play();
                                    // True tells the caller to remove the platform. Breakable and
                                    // use-once platforms are single-use.
                                    return true;
                                } else if (pl.getPlatformType() == platformType.highJump) {
                                    if (MonsterUpAdventures.SFX) smallSpringSfx.Play();
                                    heroSprite.setCurrentAnimation("rotate");
                                    System.GC.Collect();
                                } else if (pl.getPlatformType() == platformType.higherJump) {
                                    if (MonsterUpAdventures.SFX) bigSpringSfx.Play();
                                    heroSprite.setCurrentAnimation("rotate");
                                    System.GC.Collect();
                                } else if (pl.getPlatformType() == platformType.deadly) {
                                    // Spikes are not removed; prepareToDie either charges diamonds
                                    // or ends the run.
                                    prepareToDie();
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Reached from spikes and from falling past 850. The run either survives at a price in
    /// diamonds or ends. In single player endRun runs with finalOutcome still none, and
    /// updateGame's 200-frame death timer later turns it into failed.
    /// </summary>
    private void prepareToDie() {
        // Weather is switched off before dying so no new particles spawn on the result screen.
        if (snowing)
            toggleSnow(true);
        if (raining)
            toggleRain(true);

        heroSprite.setCurrentAnimation("die");

        // The hero survives a fall or spikes by paying level×5 diamonds, and about 80% of them are
        // scattered again above. At level 4 that costs 20 and re-drops 16, spaced by
        // highestPlatform/16.
        if (diamondsCollected >= level * 5) {
            if (MonsterUpAdventures.vibration) MonsterUpAdventures.rumbler.Vibrate(100);
            loseDiamondsParticleSystem.setParticlesNumberLimits(level * 5);
            loseDiamondsParticleSystem.AddParticles(heroPosition, Vector2.Zero);
            diamondsCollected -= level * 5;
            diamondsLost += level * 5;
            float particlesStep = highestPlatform / ((level * 5) * 0.8f);
            for (int i = 0; i < (int)(level * 5 * 0.8f); i++)
                jewels.Add(new jewel(jewelType.diamond, new Vector2((float)rnd.NextDouble() * MonsterUpAdventures.screenSizeX, i * particlesStep - 50f - (float)rnd.NextDouble() * particlesStep), ref diamond));
            if (MonsterUpAdventures.SFX)
                loseJewelsSfx.Play();
            // Below the floor the hero is put back at 800 with a reduced bounce of
            // initialJump/1.3333 ≈ −18.75.
            if (heroPosition.Y > 800) {
                heroPosition.Y = 800;
                heroVelocity.Y = platform.initialJump / adjust;
            }
        } else {
            // Ads return as the run ends.
            MonsterUpAdventuresActivity.enableAds();
            if (MonsterUpAdventures.vibration) MonsterUpAdventures.rumbler.Vibrate(500);
            if (MonsterUpAdventures.SFX) fallSfx.Play();
            // The dead check stops a second fatal event from ending the run again.
            if (dead == false) {
                skullsParticleSystem.AddParticles(heroPosition, Vector2.Zero);
                // Only multiplayer marks the failure at once; single player waits for the death
                // timer.
                if(multiplayer) finalOutcome = gameOutcome.failed;
                endRun();
            }
        }
    }

    /// <summary>
    /// Ends play for any outcome. The powers and weather stop, the timer freezes, and the ending
    /// music depends on finalOutcome, so callers must set finalOutcome first.
    /// </summary>
    private void endRun() {
        specialPowerActive = false;
        fieldActive = false;
        flamesActive = false;
        // dead stops collisions in updateGame and makes scroll leave the hero and the particles in
        // place.
        dead = true;
        stopTimer();
        snowing = false;
        raining = false;
        if (multiplayer == false) {
            if (minionLair == false) {
                if (tokensCollected > 0)
                {
                    // The wheel is reset only when it is going to be shown.
                    wheelOffset = 450;
                    wheel_rotation = 0;
                    wheel_rotate_speed = 0;
                }
                // A wheel is shown only for single-player, non-boss runs with at least one token.
                // Otherwise the score sheet comes straight up.
                wheel_is_done = (tokensCollected <= 0);
                // Flick is needed for the wheel spin gesture read in manageTouch.
                TouchPanel.EnabledGestures = GestureType.Flick;
            } else {
                wheel_is_done = true;
            }
        } else {
            wheel_is_done = true;
        }
        // Passed plays the first ending tune and anything else the second, including a
        // single-player death whose outcome is not yet set.
        if (MonsterUpAdventures.music) {
            General.stopPlayingSong();
            if (finalOutcome == gameOutcome.passed) {
                MonsterUpAdventures.musicEnding1.Play();
                General.setVolume(gameSettings.GetValueOrDefault<float>("volume", 0.5f, Microsoft.Xna.Framework.Game.Activity));
            } else {
                MonsterUpAdventures.musicEnding2.Play();
                General.setVolume(gameSettings.GetValueOrDefault<float>("volume", 0.5f, Microsoft.Xna.Framework.Game.Activity));
            }
        }
    }

    /// <summary>
    /// Adds this run's diamonds and rubins to the save's totals before leaving, including on quit.
    /// </summary>
    private void die(bool goToShop) {
        // Detaches everything that would outlive the screen before saving: the particle components
        // and the tilt handler.
        removeParticleSystems();
        MonsterUpAdventures.accelSensor.CurrentValueChanged -= AccelerometerReadingChanged;
        // Totals are read, increased and written back under the save's keys, for example
        // game1totalDiamonds for save 1, so the run's jewels count even on quit.
        gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "totalDiamonds", gameSettings.GetValueOrDefault<int>("game" + MonsterUpAdventures.currentSavedGame + "totalDiamonds", 0, Microsoft.Xna.Framework.Game.Activity) + diamondsCollected, Microsoft.Xna.Framework.Game.Activity);
        gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "totalRubins", gameSettings.GetValueOrDefault<int>("game" + MonsterUpAdventures.currentSavedGame + "totalRubins", 0, Microsoft.Xna.Framework.Game.Activity) + rubinsCollected, Microsoft.Xna.Framework.Game.Activity);
        gameSettings.saveSettings();
        // The next switch uses a fade.
        currentManager.setScreenEffect(screenManager.transition.fade);
        if (!multiplayer) {
            MonsterUpAdventuresActivity.disableAds();
            if (!goToShop) {
                // The new map is added and switched to, then pointed at this level, given the hero
                // and initialised.
                currentManager.addScreen(new mapScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
                currentManager.switchToScreen("mapScreen", true);
                ((mapScreen)currentManager.getScreen("mapScreen")).goToLevel(levelName);
                ((mapScreen)currentManager.getScreen("mapScreen")).setHeroId(heroID);
                ((mapScreen)currentManager.getScreen("mapScreen")).init(false);
            } else {
                currentManager.addScreen(new mapScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
                currentManager.switchToScreen("mapScreen", true);
                ((mapScreen)currentManager.getScreen("mapScreen")).goToLevel("shop");
                ((mapScreen)currentManager.getScreen("mapScreen")).setHeroId(heroID);
                ((mapScreen)currentManager.getScreen("mapScreen")).init(false);
                ((mapScreen)currentManager.getScreen("mapScreen")).jumpToLevelOrShop();
            }
            if (MonsterUpAdventures.music) {
                General.startPlayingSong(MonsterUpAdventures.menuMusic);
                General.setVolume(gameSettings.GetValueOrDefault<float>("volume", 0.5f, Microsoft.Xna.Framework.Game.Activity));
            }
            // The screen is removed only after the map has been set up.
            currentManager.removeScreen(screenName);
        } else {
            // Multiplayer goes to the saved-games screen instead; this screen is not removed on
            // this path.
            multiplayer = false;
            currentManager.addScreen(new savedGamesScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
            currentManager.switchToScreen("savedGames", true);
        }
    }

    /// <summary>
    /// Applies tilt or slingshot steering, gravity, the floor and edge rules, computes this frame's
    /// scroll, then runs scroll while play is on.
    /// </summary>
    private void moveHero() {
        // Slow motion halves all motion and gravity below until updatePlatforms resets the factor.
        if (heroID == 3 && specialPowerActive)
            slowMotionAdjust = 2f;
        if (!dead && !slingShotActive) {
            // X speed is rebuilt from input each frame, so horizontal motion has no inertia.
            heroVelocity.X = 0;
            // For example, 50 frames after a shot with slingShotXShot −10 and tilt 0.2, X speed is
            // −10 × 0.5 + 0.2 × 0.5 × 30 = −5 + 3 = −2.
            if (slingShotTimer > 1) {
                // After a slingshot shot the X speed is blended: it starts fully from the shot and
                // over 100 frames shifts to the tilt. Normally X speed is tilt × 90.
                heroVelocity.X = (slingShotXShot * (slingShotTimer / slingShotTimerMax)) + (accelState.X * (1 - slingShotTimer / slingShotTimerMax) * 30);
            } else
                heroVelocity.X = accelState.X * 90f;
        }
        scrollVector = Vector2.Zero;
        // In dynamic mode the world scrolls sideways instead of the hero moving.
        if (MonsterUpAdventures.dynamic && !multiplayer && !minionLair) {
            // In dynamic mode the world moves opposite to the hero's X speed.
            scrollVector.X = -heroVelocity.X;
            // Outside the post-shot blend, the hero's own X speed is then dropped, so only the
            // world moves sideways.
            if (slingShotTimer == 1)
                heroVelocity.X = 0;
        }
        // Motion and gravity are divided by 1.3333 and by the slow-motion factor: 2 for hero 3's
        // power, otherwise 1.
        heroPosition += (heroVelocity / adjust / slowMotionAdjust);
        if (finalOutcome != gameOutcome.passed)
            heroVelocity.Y += gravity / adjust / slowMotionAdjust;
        else {
            // A passed run lifts the hero off the top with upward gravity until it reaches −100.
            if (heroPosition.Y > -100)
                heroVelocity.Y -= gravity;
        }

        // Above speed 20 the hero trails boost particles, scattered ±25 px around it.
        if (heroVelocity.Length() > 20f)
            boostParticleSystem.AddParticles(heroPosition + new Vector2((float)rnd.NextDouble() * 50f - 25f, (float)rnd.NextDouble() * 50f - 25f), -heroVelocity * 2 / slowMotionAdjust);

        // Falling below 850 is fatal once scrolling has started. Before any progress the hero
        // simply bounces from 800 again.
        if (heroPosition.Y > 850f) {
            if (progress != 0) {
                if (!dead) {
                    bool plFound = false;
                    // A platform overlapping the hero below the floor still saves it.
                    foreach (platform pl in platforms) {
                        if (pl.getSprite().collides(heroSprite)) {
                            plFound = true;
                            break;
                        }
                    }
                    if (!plFound)
                        prepareToDie();
                }
            } else {
                heroVelocity.Y = initialJump;
                heroPosition.Y = 800;
            }
        }
        // The hero wraps horizontally, with a third of its width allowed off either edge.
        if (heroPosition.X < -heroWidth / 3)
            heroPosition.X = (MonsterUpAdventures.screenSizeX) + heroWidth / 3;
        else if (heroPosition.X > (MonsterUpAdventures.screenSizeX) + heroWidth / 3)
            heroPosition.X = -heroWidth / 3;

        // Above the scroll line at 320 the world scrolls down by an eighth of the overshoot, at
        // most 50 px per frame. highestPlatform accumulates the same amount.
        if (heroPosition.Y < scrollPoint) {
            // For example, a hero at y 240 is 80 px above the line and scrolls the world by 10; at
            // y −200 the value 65 is capped at 50.
            scrollVector.Y = -(heroPosition.Y - scrollPoint) / 8;
            if (scrollVector.Y > 50f)
                scrollVector.Y = 50f;
            highestPlatform += scrollVector.Y;
        }

        if (finalOutcome == gameOutcome.none) {
            // In dynamic mode the hero eases a twentieth of the way back to the centre each frame,
            // and the world shifts with it.
            if (!slingShotActive && heroPosition.X != MonsterUpAdventures.screenSizeX / 2f && MonsterUpAdventures.dynamic && !multiplayer && !minionLair) {
                float addx = ((MonsterUpAdventures.screenSizeX / 2f - heroPosition.X) / 20);
                heroPosition.X += addx;
                scrollVector.X += addx;
            }
            // scroll is skipped here once an outcome is set; drawOutcome calls it itself instead.
            scroll();
        }
    }

    /// <summary>
    /// Draws the result phase: first the token wheel while wheel_is_done is false, then the score
    /// sheet, which animates by outcomeTimer, saves the unlock at 130 and freezes at 501. It opens
    /// and closes its own batches, so draw calls it after ending its own.
    /// </summary>
    private void drawOutcome() {
        float alpha = 0.75f;
        // The dark panel fades in to 0.75 over the first 50 frames of each phase.
        if (outcomeTimer < 50)
            alpha = alpha * (outcomeTimer / 50f);

        MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
        MonsterUpAdventures.spriteBatch.Draw(info, Vector2.Zero, Color.White * alpha);
        MonsterUpAdventures.spriteBatch.End();

        // Until the bonus wheel finishes, the wheel is drawn instead of the score sheet.
        if (wheel_is_done)
        {
            // Scroll keeps running so the drift set after death still moves the world behind the
            // sheet.
            scroll();
            if (outcomeTimer < 501) outcomeTimer++;

            // Score: 10,000 per diamond and 200,000 per rubin, plus 1,000,000 minus the elapsed
            // milliseconds on a pass. For example, 40 diamonds, 3 rubins and 5 minutes give
            // 400,000 + 600,000 + 700,000 = 1,700,000. Runs of 1,000 seconds or more get no speed
            // bonus.
            int diamondsScore = diamondsCollected * 10000;
            int rubinsScore = rubinsCollected * 200000;
            int speedScore = 0;
            int finalScore = diamondsScore + rubinsScore;
            // Boss levels show no jewel score, only the speed part on a win.
            if (minionLair) finalScore = 0;

            if (finalOutcome == gameOutcome.passed) {
                // The TimeSpan round trip leaves the value in milliseconds, truncated to int.
                int timeScore = (int)TimeSpan.FromMilliseconds(totalGameTime).TotalMilliseconds;
                if (timeScore < 1000000) speedScore = 1000000 - timeScore;
                finalScore += speedScore;
            }

            MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
            MonsterUpAdventures.spriteBatch.Draw(resultT, new Vector2(50, 100), Color.White);
            if (minionLair == false) {
                // Each score line fades in over 10 frames at its own outcomeTimer step: diamonds
                // from 50, rubins from 70, time from 90, total from 110. The numbers count up with
                // the alpha, which is capped at 1.
                if (outcomeTimer > 50) {
                    // Each icon fades in over the 10 frames after its step; past that the alpha
                    // goes above 1.
                    MonsterUpAdventures.spriteBatch.Draw(diamond, new Vector2(50, 220), new Rectangle(0, 0, diamond.Width / 8, diamond.Height), Color.White * (1f - ((60 - outcomeTimer) / 10f)));
                    General.drawStringCentered(diamondsCollected.ToString() + "/" + diamondsNeeded.ToString() + "       ", 4, 250, Color.White * (1f - ((60 - outcomeTimer) / 10f)), newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
                    // Each particle burst fires on one exact outcomeTimer value.
                    if (outcomeTimer == 125 && diamondsScore > 0)
                        getJewelParticleSystem.AddParticles(new Vector2(300, 258), Vector2.Zero);
                    if (outcomeTimer > 60) {
                        // At frame 65 the diamond score shows at half its value; 20 diamonds, for
                        // example, show 100,000.
                        float newAlpha = 1f - ((70 - outcomeTimer) / 10f);
                        if (newAlpha > 1)
                            newAlpha = 1;
                        MonsterUpAdventures.spriteBatch.DrawString(newFont_big, Math.Round(newAlpha * diamondsScore).ToString(), new Vector2(270, 228), Color.White * newAlpha);
                    }
                }

                if (outcomeTimer > 70) {
                    MonsterUpAdventures.spriteBatch.Draw(rubin, new Vector2(50, 270), new Rectangle(0, 0, rubin.Width / 8, rubin.Height), Color.White * (1f - ((80 - outcomeTimer) / 10f)));
                    General.drawStringCentered(rubinsCollected.ToString() + "/" + rubinsNeeded.ToString() + "       ", 4, 300, Color.White * (1f - ((80 - outcomeTimer) / 10f)), newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
                    if (outcomeTimer == 80 && rubinsScore > 0)
                        getJewelParticleSystem.AddParticles(new Vector2(300, 280), Vector2.Zero);
                    if (outcomeTimer > 80) {
                        // The rubin score counts up over 20 frames, from 80 to 100.
                        float newAlpha = 1f - ((100 - outcomeTimer) / 20f);
                        if (newAlpha > 1)
                            newAlpha = 1;
                        MonsterUpAdventures.spriteBatch.DrawString(newFont_big, Math.Round(newAlpha * rubinsScore).ToString(), new Vector2(270, 278), Color.White * newAlpha);
                    }
                }
                if (outcomeTimer > 90) {
                    MonsterUpAdventures.spriteBatch.Draw(clockTexture, new Vector2(50, scrollPoint), new Rectangle(0, 0, clockTexture.Width, clockTexture.Height), Color.White * (1f - ((100 - outcomeTimer) / 10f)));
                    General.drawStringCentered(new DateTime(TimeSpan.FromMilliseconds(totalGameTime).Ticks).ToString("mm:ss") + "       ", 4, 350, Color.White * (1f - ((100 - outcomeTimer) / 10f)), newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
                    if (outcomeTimer == 225 && speedScore > 0)
                        getJewelParticleSystem.AddParticles(new Vector2(300, 330), Vector2.Zero);
                    if (outcomeTimer > 100) {
                        float newAlpha = 1f - ((110 - outcomeTimer) / 10f);
                        if (newAlpha > 1)
                            newAlpha = 1;
                        MonsterUpAdventures.spriteBatch.DrawString(newFont_big, Math.Round(newAlpha * speedScore).ToString(), new Vector2(270, 328), Color.White * newAlpha);
                    }
                }
            } else {
                // Below level 20 the boss is named as a minion.
                string opponent = "Skotos";
                if (level < 20)
                    opponent = "The Skotos minion";
                if (finalOutcome == gameOutcome.failed) {
                    General.drawStringCentered("Tough luck!", 3, 250, Color.White, newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
                    General.drawStringCentered(opponent + " wins this time!", 3, 300, Color.White, newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
                } else if (finalOutcome == gameOutcome.passed) {
                    General.drawStringCentered("Well done!", 3, 250, Color.White, newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
                    General.drawStringCentered("You defeated "+opponent+"!", 3, 300, Color.White, newFont_big, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
                }
            }
            if (outcomeTimer > 100) {
                MonsterUpAdventures.spriteBatch.DrawString(newFont_big, "Final Score:", new Vector2(40, 400), Color.White * (1f - ((110 - outcomeTimer) / 10f)));
            }
            if (outcomeTimer == 100 && finalScore > 0)
                getJewelParticleSystem.AddParticles(new Vector2(300, 430), Vector2.Zero);
            if (outcomeTimer > 110) {
                float newAlpha = 1f - ((120 - outcomeTimer) / 10f);
                if (newAlpha > 1) newAlpha = 1;
                MonsterUpAdventures.spriteBatch.DrawString(newFont_big, Math.Round(newAlpha * finalScore).ToString(), new Vector2(270, 400), Color.White * newAlpha);
            }

            if (outcomeTimer > 120) {
                float newScale = 1f;
                float startFade = 0f;
                if (outcomeTimer < 130) {
                    // From 120 to 130 the stamp shrinks from scale 5 to 1 while fading in.
                    newScale = ((1f - ((outcomeTimer - 120f) / 10f)) * 4f) + 1f;
                    // At 125, for example, the stamp is at scale 3 and alpha 0.5.
                    startFade = (outcomeTimer - 120f) / 10;
                } else {
                    startFade = 1;
                }
                // The stamp reads failed unless the boss is dead, or the run passed with both
                // jewel targets met. This is the same rule that unlocks the next level below.
                if ((minionLair && minionIsAlive) || finalOutcome == gameOutcome.failed || diamondsCollected < diamondsNeeded || rubinsCollected < rubinsNeeded)
                    MonsterUpAdventures.spriteBatch.Draw(failedStamp, new Vector2(140 - (failedStamp.Width / 2f), 450) + new Vector2(failedStamp.Width, failedStamp.Height) / 2, null, Color.White * startFade, 0, new Vector2(failedStamp.Width, failedStamp.Height) / 2, newScale, SpriteEffects.None, 0f);
                else
                    MonsterUpAdventures.spriteBatch.Draw(passedStamp, new Vector2(140 - (passedStamp.Width / 2f), 450) + new Vector2(passedStamp.Width, passedStamp.Height) / 2, null, Color.White * startFade, 0, new Vector2(passedStamp.Width, passedStamp.Height) / 2, newScale, SpriteEffects.None, 0f);
            }
            MonsterUpAdventures.spriteBatch.End();

            // Frame 130 settles the result exactly once: either it moves to the ending screen
            // after level 20, or it jumps the timer to 501 and stores progress.
            if (outcomeTimer == 130) {
                // Beating level 20 goes straight to the gameover screen, without the unlock write
                // below.
                if (currentLevelID == 20 && finalOutcome == gameOutcome.passed)
                {
                    currentManager.addScreen(new gameOverScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
                    currentManager.switchToScreen("gameover", true);
                    currentManager.removeScreen(screenName);
                }
                else
                {
                    // 501 freezes the score screen. updateGame stops calling moveHero and the game
                    // updates at this value, and the back button treats it as already shown.
                    outcomeTimer = 501;
                    MonsterUpAdventuresActivity.enableAds();
                    if (multiplayer == false)
                    {
                        if ((minionLair && minionIsAlive == false) || (finalOutcome == gameOutcome.passed && diamondsCollected >= diamondsNeeded && rubinsCollected >= rubinsNeeded))
                        {
                            // The stored unlock count only grows. Replaying an earlier level never
                            // lowers it, and a missing key defaults to the current level.
                            int highestLevel = gameSettings.GetValueOrDefault<int>("game" + MonsterUpAdventures.currentSavedGame + "LevelsUnlocked", level, Microsoft.Xna.Framework.Game.Activity);
                            if (highestLevel < level + 1)
                            {
                                gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "LevelsUnlocked", level + 1, Microsoft.Xna.Framework.Game.Activity);
                                gameSettings.saveSettings();

                            }
                        }
                    }
                }
            }
        } else {
            // The wheel stays hidden until the fade-in below raises this alpha.
            float wheelAlpha = 0;
            // The wheel slides up from 450 px below, closing a fifth of the remaining gap each
            // frame.
            if (wheelOffset > 0) wheelOffset = wheelOffset - (wheelOffset / 5);
            float old_pointer_rotation = pointer_rotation;
            if (wheel_rotate_speed != 0)
            {
                // The pointer ticks once per π/16 of wheel turn. The sign flip keeps the tick
                // direction matching the spin.
                pointer_rotation = -wheel_rotation % (MathHelper.Pi / 16);
                if ((wheel_rotate_speed < 0 && pointer_rotation < 0) || (wheel_rotate_speed > 0 && pointer_rotation > 0)) pointer_rotation = -pointer_rotation;
                // A wrap of the pointer angle marks a peg passing. It gives a short buzz and a
                // tick sound.
                if ((wheel_rotate_speed < 0 && old_pointer_rotation < pointer_rotation) || (wheel_rotate_speed > 0 && old_pointer_rotation > pointer_rotation))
                {
                    if (MonsterUpAdventures.vibration) MonsterUpAdventures.rumbler.Vibrate(20);
                    if (MonsterUpAdventures.SFX) jumpSfx.Play();
                }
            }
            // Wheel phases by outcomeTimer: below 50 fade in, exactly 50 spinning, 51..100 hold,
            // above 100 fade out. The fade-out reaches 150, then sets wheel_is_done and restarts
            // outcomeTimer for the score screen.
            if (outcomeTimer < 50)
            {
                outcomeTimer++;
                wheelAlpha = outcomeTimer / 50f;
            } else if (outcomeTimer > 50 && outcomeTimer <= 100)
            {
                outcomeTimer++;
                pointer_rotation = 0;
                wheelAlpha = 1;
            } else if (outcomeTimer > 100)
            {
                pointer_rotation = 0;
                outcomeTimer++;
                wheelAlpha = 1 - ((outcomeTimer - 100) / 50f);
                if (outcomeTimer >= 150)
                {
                    wheel_is_done = true;
                    outcomeTimer = 0;
                }
            } else if (outcomeTimer == 50)
            {
                wheelAlpha = 1f;
                if (wheel_rotate_speed != 0)
                {
                    float wheel_displacement;
                    // The speed itself can exceed 1000, but only 1000 of it turns the wheel, so a
                    // 2000 flick spends its first 100 frames at the full turn rate.
                    if (wheel_rotate_speed > 0) wheel_displacement = MathHelper.Clamp(wheel_rotate_speed, 0, 1000);
                    else wheel_displacement = MathHelper.Clamp(wheel_rotate_speed, -1000, 0);
                    // Displacement is capped at ±1000, so the wheel turns at most 0.1 radian per
                    // frame.
                    wheel_rotation = wheel_rotation + (wheel_displacement / 9999);
                    float old_wheel_speed = wheel_rotate_speed;

                    if (wheel_rotate_speed > 0)
                        wheel_rotate_speed -= 10;
                    else
                        wheel_rotate_speed += 10;
                    // The spin has stopped once the speed crosses zero. Each stop costs one token
                    // and awards one prize. Starting at 1000, the speed falls by 10 per frame, so
                    // a spin lasts about 100 frames.
                    if ((wheel_rotate_speed <= 0 && old_wheel_speed > 0) || (old_wheel_speed < 0 && wheel_rotate_speed >= 0))
                    {
                        // The wheel stops where it is; the pointer then eases back to rest.
                        wheel_rotate_speed = 0;
                        wheel_displacement = 0;
                        // Spending the token happens before the prize, so a token-return sector
                        // leaves the count unchanged.
                        tokensCollected--;
                        getJewelParticleSystem.AddParticles(new Vector2(140 + (tokensCollected * 100) - token.Width / 16, 200) + new Vector2(token.Width / 16, token.Height) / 2, Vector2.Zero);
                        // The last token moves the timer past 50, which starts the fade-out
                        // branch; a prize that returns a token resets it to 50 just below.
                        if (tokensCollected == 0) outcomeTimer = 51;
                        // Turn the accumulated wheel angle into a pointer angle in [0, 2π). The
                        // eight branches below each cover a π/4 sector, so every stop pays exactly
                        // one prize. For example, a wheel_rotation of 7.0 gives 2π − (7.0 mod 2π)
                        // ≈ 5.566, which falls in the 7π/4..2π sector.
                        float stopAngle = MathHelper.TwoPi - (wheel_rotation % MathHelper.TwoPi);
                        while (stopAngle < 0) stopAngle += MathHelper.TwoPi;
                        while (stopAngle > 2 * Math.PI) stopAngle -= MathHelper.TwoPi;
                        // Sector 0..π/4 adds 3 rubins straight to this run's count.
                        if (stopAngle >= 0 && stopAngle < MathHelper.Pi / 4) {
                            rubinsCollected += 3;
                            if (MonsterUpAdventures.SFX) rubinSfx.Play();
                        } else if (stopAngle >= MathHelper.Pi / 4 && stopAngle < MathHelper.Pi / 2) {
                            diamondsCollected += 10;
                            loseDiamondsParticleSystem.setParticlesNumberLimits(10);
                            loseDiamondsParticleSystem.AddParticles(new Vector2(240, 400), Vector2.Zero);
                            if (MonsterUpAdventures.SFX) diamondSfx.Play();
                        } else if (stopAngle >= MathHelper.Pi / 2 && stopAngle < ((MathHelper.Pi / 4 * 3))) {
                            rubinsCollected += 5;
                            if (MonsterUpAdventures.SFX) rubinSfx.Play();
                        } else if (stopAngle >= (MathHelper.Pi / 4 * 3) && stopAngle < MathHelper.Pi) {
                            // This sector pays nothing; only the losing sound plays.
                            if (MonsterUpAdventures.SFX) loseJewelsSfx.Play();
                        } else if (stopAngle >= MathHelper.Pi && stopAngle < ((MathHelper.Pi / 4 * 5))) {
                            loseDiamondsParticleSystem.setParticlesNumberLimits(5);
                            loseDiamondsParticleSystem.AddParticles(new Vector2(240, 400), Vector2.Zero);
                            // This sector banks 5 diamonds for the next start of this level
                            // instead of adding them now. initLevel reads the key and clears it.
                            if (MonsterUpAdventures.SFX) diamondSfx.Play();
                            string bonusDiamondsKey = "game" + MonsterUpAdventures.currentSavedGame.ToString() + "Level" + level.ToString() + "BonusDiamonds";
                            gameSettings.AddOrUpdateValue(bonusDiamondsKey, gameSettings.GetValueOrDefault<int>(bonusDiamondsKey, 0, Microsoft.Xna.Framework.Game.Activity) + 5, Microsoft.Xna.Framework.Game.Activity);
                        } else if (stopAngle >= ((MathHelper.Pi / 4 * 5)) && stopAngle < ((MathHelper.Pi / 4 * 6))) {
                            diamondsCollected += 25;
                            loseDiamondsParticleSystem.setParticlesNumberLimits(25);
                            loseDiamondsParticleSystem.AddParticles(new Vector2(240, 400), Vector2.Zero);
                            if (MonsterUpAdventures.SFX) diamondSfx.Play();
                        } else if (stopAngle >= ((MathHelper.Pi / 4 * 6)) && stopAngle < ((MathHelper.Pi / 4 * 7))) {
                            // Sector 3π/2..7π/4 returns the token, so the wheel gets another spin.
                            tokensCollected++;
                            if (MonsterUpAdventures.SFX) tokenSfx.Play();
                        } else if (stopAngle >= ((MathHelper.Pi / 4 * 7)) && stopAngle < MathHelper.Pi * 2) {
                            loseDiamondsParticleSystem.setParticlesNumberLimits(10);
                            loseDiamondsParticleSystem.AddParticles(new Vector2(240, 400), Vector2.Zero);
                            if (MonsterUpAdventures.SFX) diamondSfx.Play();
                            string bonusDiamondsKey = "game" + MonsterUpAdventures.currentSavedGame.ToString() + "Level" + level.ToString() + "BonusDiamonds";
                            gameSettings.AddOrUpdateValue(bonusDiamondsKey, gameSettings.GetValueOrDefault<int>(bonusDiamondsKey, 0, Microsoft.Xna.Framework.Game.Activity) + 10, Microsoft.Xna.Framework.Game.Activity);
                        }
                        // While tokens remain, re-arm the Flick gesture and hold outcomeTimer at
                        // 50, the only value at which the wheel spins.
                        if (tokensCollected > 0) {
                            TouchPanel.EnabledGestures = GestureType.Flick;
                            outcomeTimer = 50;
                        }
                    }
                } else
                {
                    if (pointer_rotation != 0) pointer_rotation = pointer_rotation / 1.2f;
                }
            }
            // The tokens, the title, the wheel and the pointer are drawn in one batch.
            if (wheel != null) {
                MonsterUpAdventures.spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                // Remaining tokens sit in a row 100 px apart from about x 140, each as the left
                // eighth of the token texture.
                for (int i = 0; i < tokensCollected; i++) {
                    MonsterUpAdventures.spriteBatch.Draw(token, new Vector2(140 + (i * 100) - token.Width / 16, 200 ), new Rectangle(0,0,token.Width/8 ,token.Height), Color.White);
                }

                MonsterUpAdventures.spriteBatch.Draw(luck, new Vector2(240f - luck.Width / 2f, slingShotTimerMax), null, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                // Wheel and pointer ride the same slide-in offset and alpha, so they arrive and
                // fade together.
                MonsterUpAdventures.spriteBatch.Draw(wheel, new Vector2(250, 900 + wheelOffset), null, Color.White * wheelAlpha, wheel_rotation, new Vector2(wheel.Width / 2f, wheel.Height / 2f), 1f, SpriteEffects.None, 0f);
                MonsterUpAdventures.spriteBatch.Draw(wheel_pointer, new Vector2(250, 300 + 50 + wheelOffset), null, Color.White * wheelAlpha, pointer_rotation, new Vector2(wheel_pointer.Width / 2f, wheel_pointer.Height / 3f), 1f, SpriteEffects.None, 0f);
                MonsterUpAdventures.spriteBatch.End();
            }
        }
    }

    /// <summary>
    /// Applies scrollVector to the world, removes what falls below 850 and advances progress. It
    /// runs from moveHero during play and from drawOutcome afterwards.
    /// </summary>
    private void scroll() {
        if (blockScroll) return;
        // Boss levels do not scroll while the boss is on-screen.
        if (minionLair)
        {
            if (minionSprite.getPosition().Y > 0)
                return;
        }
        // scrollY grows only once a multiplayer game is synced and running.
        if (scrollVector.Y != 0 && multiplayer && inGame && sync)
            scrollY += scrollVector.Y;
        updateClouds(scrollVector);
        // Grass stops following the scroll once there is an outcome.
        if (finalOutcome == gameOutcome.none)
            grassY += scrollVector.Y;

        // Walked backwards because items below 850 are removed. In dynamic mode, items leaving X
        // −40..520 wrap by 560 px.
        for (int i = platforms.Count - 1; i >= 0; i--) {
            // Dynamic wrapping: a platform at x 530, for example, moves to −30.
            platforms[i].getSprite().setPosition(platforms[i].getSprite().getPosition() + scrollVector);
            if (platforms[i].getSprite().getPosition().Y > 850f) {
                platforms.RemoveAt(i);
            } else if (MonsterUpAdventures.dynamic && !multiplayer && !minionLair) {
                if (platforms[i].getSprite().getPosition().X < -40f)
                    platforms[i].getSprite().setPosition(platforms[i].getSprite().getPosition() + new Vector2(560f, 0));
                else if (platforms[i].getSprite().getPosition().X > 520f)
                    platforms[i].getSprite().setPosition(platforms[i].getSprite().getPosition() + new Vector2(-560f, 0));
            }
        }

        for (int i = jewels.Count - 1; i >= 0; i--) {
            jewels[i].setPosition(jewels[i].getPosition() + scrollVector);
            if (jewels[i].getPosition().Y > 850f) {
                // Jewels scrolled off count as lost.
                if (jewels[i].getJewelType() == jewelType.diamond) 
                    diamondsLost++;
                else if (jewels[i].getJewelType() == jewelType.rubin) 
                    rubinsLost++;
                jewels.RemoveAt(i);
            } else if (MonsterUpAdventures.dynamic && !multiplayer && !minionLair) {
                if (jewels[i].getPosition().X < -40f)
                    jewels[i].setPosition(jewels[i].getPosition() + new Vector2(560f, 0));
                else if (jewels[i].getPosition().X > 520f)
                    jewels[i].setPosition(jewels[i].getPosition() + new Vector2(-560f, 0));
            }
        }

        // After death, the hero and particles no longer follow the scroll.
        if (dead == false) {
            // Only Y is applied to the hero; sideways scroll moves the world while the hero stays
            // put.
            heroPosition.Y += scrollVector.Y;
            boostParticleSystem.MoveParticles(scrollVector, false, 0);
            cloudPuffParticleSystem.MoveParticles(scrollVector, false, 0);
            getJewelParticleSystem.MoveParticles(scrollVector, false, 0);
            skullsParticleSystem.MoveParticles(scrollVector, false, 0);
            snowParticleSystem.MoveParticles(scrollVector, false, 0);
            bombFuseParticleSystem.MoveParticles(scrollVector, false, 0);
            // Rain and snow-step particles also wrap across the screen width.
            rainParticleSystem.MoveParticles(scrollVector, true, MonsterUpAdventures.screenSizeX);
            loseDiamondsParticleSystem.MoveParticles(scrollVector, false, 0);
            snowStepParticleSystem.MoveParticles(scrollVector, true, MonsterUpAdventures.screenSizeX);
        }
        // Progress advances by 1/599999 per scrolled pixel and is clamped at 1.
        if (progress < 1)
            progress += scrollVector.Y / 599999f;
        else
            progress = 1;
    }

    /// <summary>
    /// Packet layout: sender id, "MUA", kind, then fields. Packets from this device's own id and
    /// malformed packets are ignored; parse errors are swallowed by the catch.
    /// </summary>
    private void receivedPacket(string packet) {
        // Every field is positional and every name is matched with Contains. For example, a packet
        // "7,MUA,command,mynameis,Ann" from another device sets enemyName to Ann.
        string[] strarr = packet.Split(',');
        if (strarr.Length < 2) return;
        if (strarr[1] != "MUA") return;
        try {
            // Index 2 is read inside the try, so a packet with only two fields ends in the catch.
            if (strarr[0] != netIdentifier.ToString()) {
                if (strarr[2].Contains("command")) {
                    if (strarr[3].Contains("addscrolly")) {
                        // The opponent's scroll is subtracted, so their Y readings stay aligned
                        // with this view.
                        scrollY -= int.Parse(strarr[4]);
                    } else if (strarr[3].Contains("addplatform")) {
                        Texture2D newTexture = normalPlatform;
                        // Any type not listed keeps the normal texture.
                        switch ((platformType)int.Parse(strarr[4])) {
                            case platformType.breakable:
                                newTexture = breakablePlatform;
                                break;
                            case platformType.normal:
                                newTexture = normalPlatform;
                                break;
                            case platformType.highJump:
                                newTexture = springSmallPlatform;
                                break;
                            case platformType.higherJump:
                                newTexture = springLargePlatform;
                                break;
                            case platformType.deadly:
                                newTexture = spikesPlatform;
                                break;
                        }
                        platforms.Add(new platform((platformType)int.Parse(strarr[4]), new Vector2(float.Parse(strarr[5]), float.Parse(strarr[6])), ref newTexture));
                    } else if (strarr[3].Contains("iwin")) {
                        inGame = false;
                        finalOutcome = gameOutcome.failed;
                        endRun();
                    } else if (strarr[3].Contains("youwin")) {
                        inGame = false;
                        finalOutcome = gameOutcome.passed;
                        endRun();
                    } else if (strarr[3].Contains("start")) {
                        // Start and ready both begin play: sync is switched on, the total is
                        // retaken from the platforms received so far, and the opponent sprite is
                        // created from the hero's texture.
                        sync = true;
                        inGame = true;
                        totalPlatforms = platforms.Count;
                        scrollProgress = 1;
                        enemySprite = new Sprite(heroSprite.getTexture(), heroSprite.getPosition(), 20, 10, 2, 0.5f);
                    } else if (strarr[3].Contains("ready")) {
                        sync = true;
                        inGame = true;
                        totalPlatforms = platforms.Count;
                        scrollProgress = 1;
                        enemySprite = new Sprite(heroSprite.getTexture(), heroSprite.getPosition(), 20, 10, 2, 0.5f);
                    } else if (strarr[3].Contains("pause")) {
                        pauseToggle(false);
                    } else if (strarr[3].Contains("quit")) {
                        pauseToggle(false);
                        die(false);
                    } else if (strarr[3].Contains("togglerain")) {
                        toggleRain(false);
                    } else if (strarr[3].Contains("togglesnow")) {
                        toggleSnow(false);
                    } else if (strarr[3].Contains("iamhost") && !isHost && !inGame) {
                        // A client told of a host drops its own layout and waits for addplatform
                        // packets.
                        inGame = true;
                        platforms.Clear();
                        jewels.Clear();
                    } else if (strarr[3].Contains("youarehost") && !isHost) {
                        // The host generates level 1 locally with mustSync false.
                        isHost = true;
                        inGame = true;
                        mustSync = false;
                        initLevel(1);
                        foreach (platform pl in platforms) {
                            // Blocks the calling thread for 10 ms per platform.
                            Thread.Sleep(10);
                        }
                        totalPlatforms = platforms.Count;
                        scrollProgress = 1;
                    } else if (strarr[3].Contains("mynameis")) {
                        enemyName = strarr[4];
                    }
                } else if (strarr[2].Contains("updateposition")) {
                    Vector2 oldPosition = enemyPosition;
                    // The enemy Y is shifted by the local scroll so both players share one frame.
                    enemyPosition = new Vector2(int.Parse(strarr[3]), int.Parse(strarr[4]) + scrollY);
                    // Velocity is a fifteenth of the jump between two updates.
                    enemyVelocity = (enemyPosition - oldPosition) / 15;
                    enemyFrame = int.Parse(strarr[5]);
                    enemyProgress = int.Parse(strarr[6]);
                }
            }
        } catch (Exception) {
        }
    }

    /// <summary>
    /// Game logic runs before the base screen update.
    /// </summary>
    public override void update(GameTime gameTime) {
        if (previousGameTime == null) previousGameTime = gameTime;
        updateGame(gameTime);
        base.update(gameTime);
    }

    /// <summary>
    /// Must be called before loadSpecifics, which loads the monster texture for this id.
    /// </summary>
    public void setHeroID(int newHeroID) {
        heroID = newHeroID;
    }

    /// <summary>
    /// Every particle system flips its pause with the screen. Unpausing mid-game restarts a
    /// 200-frame countdown.
    /// </summary>
    private void pauseToggle(bool notifyOthers) {
        // Control positions are reset on every toggle, in both directions.
        gamePauseUI.resetControlPositions();
        boostParticleSystem.pauseToggle();
        cloudPuffParticleSystem.pauseToggle();
        getJewelParticleSystem.pauseToggle();
        skullsParticleSystem.pauseToggle();
        rainParticleSystem.pauseToggle();
        snowParticleSystem.pauseToggle();
        bombFuseParticleSystem.pauseToggle();
        snowStepParticleSystem.pauseToggle();
        loseDiamondsParticleSystem.pauseToggle();
        paused = !paused;
        if (paused)
        {
            // Ads show while paused and are hidden again on resume.
            MonsterUpAdventuresActivity.enableAds();
        } else
        {
            MonsterUpAdventuresActivity.disableAds();
        }

        if (!paused && countDownTimer == 0)
            countDownTimer = 200;

        // The clock runs only while unpaused.
        timerRunning = !paused;

        GC.Collect();
    }

    /// <summary>
    /// Draws a Model with BasicEffect lighting seen from above. Rotations X, Y and Z and then the
    /// uniform scale form the world matrix. An alpha other than 1 switches the device to alpha
    /// blending.
    /// </summary>
    private void drawModel(Model m, Vector3 m_modelPosition, Vector3 m_cameraTiltOffset, float m_currentZoomLevel, float scale, double rotationX, double rotationY, double rotationZ, float specular, float Alpha, Vector3 lightDir) {
        if (m == null) return;
        Matrix worldMatrix = Matrix.Identity;
        if (rotationX != 0)
            worldMatrix = worldMatrix * Matrix.CreateRotationX((float)rotationX);
        if (rotationY != 0)
            worldMatrix = worldMatrix * Matrix.CreateRotationY((float)rotationY);
        if (rotationZ != 0)
            worldMatrix = worldMatrix * Matrix.CreateRotationZ((float)rotationZ);
        if (scale != 1)
            worldMatrix = worldMatrix * Matrix.CreateScale(scale);
        // The camera looks down from above the model, offset by the tilt.
        Matrix viewMatrix = Matrix.CreateLookAt(m_modelPosition + Vector3.Up * m_currentZoomLevel + m_cameraTiltOffset, m_modelPosition, Vector3.Up);
        // Perspective projection using the viewport aspect, with near plane 0.1 and far plane 100.
        Matrix projectionMatrix = Matrix.CreatePerspectiveFieldOfView(1.0367256f, MonsterUpAdventures.graphics.GraphicsDevice.Viewport.AspectRatio, 0.1f, 100);
        if (Alpha != 1) MonsterUpAdventures.graphics.GraphicsDevice.BlendState = BlendState.AlphaBlend;
        else MonsterUpAdventures.graphics.GraphicsDevice.BlendState = BlendState.Opaque;
        foreach (ModelMesh mesh in m.Meshes) {
            foreach (BasicEffect effect in mesh.Effects) {
                effect.EnableDefaultLighting();
                effect.PreferPerPixelLighting = true;
                // Light 0 points along lightDir and light 1 along +Z.
                effect.DirectionalLight0.Direction = lightDir;
                effect.DirectionalLight1.Enabled = true;
                effect.DirectionalLight1.Direction = new Vector3(0, 0, 1);
                effect.SpecularColor = Vector3.One * 0.85f;
                effect.SpecularPower = specular;
                effect.TextureEnabled = true;
                effect.Alpha = Alpha;
                effect.World = worldMatrix;
                effect.View = viewMatrix;
                effect.Projection = projectionMatrix;
            }
            mesh.Draw();
        }
    }

    /// <summary>
    /// Back pauses during play. On the score screen it first skips to the frozen state, and a
    /// second press leaves. While the wheel spins it is ignored.
    /// </summary>
    public override void handleBackButton() {
        if (finalOutcome == gameOutcome.none && !dead) {
            pauseToggle(true);
        } else {
            if (wheel_is_done) {
                // At 0 or 1, and at 501, back leaves at once through die.
                if (outcomeTimer > 1 && outcomeTimer < 501) {
                    // The next draw steps to 130, which settles the result and freezes at 501.
                    outcomeTimer = 129;
                }
                else {
                    die(false);
                }
            }
        }
    }

    /// <summary>
    /// Also used as the plain value 100 in many places: the boss target height, the slingshot band
    /// anchor, rain speed, the flick threshold, the snow bands and the cloud stretch divisor.
    /// </summary>
    private const float slingShotTimerMax = 100f;
    private const int totalDiamonds = 120;
    private const int totalRubins = 6;
    /// <summary>
    /// Serves both as the number of normal rows and as their spacing in pixels.
    /// </summary>
    private const int totalNormalPlatforms = 300;
    private const float minionDeathTimerMax = 50f;
    private float slowMotionAdjust = 1f;
    /// <summary>
    /// Used by the field initializer of heroVelocity and by the floor bounce before the first
    /// scroll.
    /// </summary>
    private static float initialJump = -25f;
    /// <summary>
    /// The hero's y above which the world scrolls. It is also the slingshot's rest line and the y
    /// of the clock icons.
    /// </summary>
    private const float scrollPoint = 320f;
}

}
