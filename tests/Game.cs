// The shared game, started as the program starts (the launcher's Main starts the main-launcher activity, which runs
// the game) on its own thread. Tests run their steps on the game's thread between frames and touch, press Back
// (Escape) and answer dialogs as a player does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using MUAdv;
using MUAdv.screens;
using UserInterface;
using Xamarin.Controls;
using Xamarin.InAppBilling;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<G>
{
}

// The console: what the stand-ins show a person (intents, banners, dialogs, vibrations), and the person's answers.
public class Console2 : TextReader
{
    public static readonly StringWriter Out = new StringWriter();
    public static readonly TextWriter Sync = TextWriter.Synchronized(Out);
    public static readonly BlockingCollection<string> Answers = new BlockingCollection<string>();
    public override string ReadLine() => Answers.Take();
}

public class G
{
    public static MonsterUpAdventures game;
    public static string startScreen;
    public static bool startMusic;
    static string prefs;
    static Exception crash;
    static int finger = 100;
    static readonly MethodInfo block = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
        .GetMethod("BlockOnUIThread", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(Action) }, null);
    static readonly MethodInfo touch = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic, null,
        new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

    public G()
    {
        if (game != null)
            return;
        prefs = Path.Combine(Path.GetTempPath(), "muadv-tests-" + Guid.NewGuid());
        Directory.CreateDirectory(prefs);
        Environment.SetEnvironmentVariable("MUADV_PREFS_DIR", prefs);
        Console.SetOut(Console2.Sync);
        Console.SetIn(new Console2());
        Assembly program = typeof(MonsterUpAdventures).Assembly;
        Assembly.SetEntryAssembly(program);
        MethodInfo main = program.GetType("Android.App.Launcher").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
        new Thread(() => { try { main.Invoke(null, null); } catch (Exception e) { crash = e; } }) { IsBackground = true }.Start();
        for (int i = 0; i < 3000 && (MonsterUpAdventures.bloomComponent?.Game as MonsterUpAdventures)?.manager == null; i++)
            Thread.Sleep(10);
        game = (MonsterUpAdventures)MonsterUpAdventures.bloomComponent.Game;
        Frames(2);
        startScreen = Screen;
        startMusic = On(() => MediaPlayer.State == MediaState.Playing && MediaPlayer.Queue.ActiveSong == MonsterUpAdventures.menuMusic);
        AlertCenter.Default.TimeToClose = TimeSpan.FromMilliseconds(50);
    }

    // Runs a step on the game's thread, between two frames.
    public static T On<T>(Func<T> step)
    {
        T result = default;
        Exception error = null;
        Action run = () => { try { result = step(); } catch (Exception e) { error = e; } };
        if (!Task.Run(() => block.Invoke(null, new object[] { run })).Wait(30000))
            throw new TimeoutException("the game stopped", crash);
        if (error != null)
            throw new Exception("on the game's thread", error);
        return result;
    }

    public static void On(Action step) => On(() => { step(); return 0; });

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            On(() => { });
    }

    public static void Until(Func<bool> condition, int frames = 600)
    {
        for (int i = 0; i < frames; i++)
            if (On(condition))
                return;
        Assert.Fail("not met after " + frames + " frames");
    }

    public static string Screen => On(() => game.manager.getCurrentScreenName());
    public static screen Current => On(() => game.manager.getCurrentScreen());
    public static T Get<T>(object owner, string field) => On(() => (T)F(owner, field));
    public static string Text { get { lock (Console2.Sync) return Console2.Out.ToString(); } }

    // A finger on the touch screen.
    public static int Down(Vector2 at)
    {
        int id = ++finger;
        On(() => touch.Invoke(null, new object[] { id, TouchLocationState.Pressed, at }));
        Frames(2);
        return id;
    }

    public static void Move(int id, Vector2 at)
    {
        On(() => touch.Invoke(null, new object[] { id, TouchLocationState.Moved, at }));
        Frames(1);
    }

    public static void Up(int id, Vector2 at)
    {
        On(() => touch.Invoke(null, new object[] { id, TouchLocationState.Released, at }));
        Frames(3);
    }

    public static void Swipe(Vector2 from, Vector2 to, int steps = 4)
    {
        int id = Down(from);
        for (int i = 1; i <= steps; i++)
            Move(id, from + (to - from) * i / steps);
        Up(id, to);
    }

    public static void Tap(Vector2 at) => Up(Down(at), at);

    // Taps a control of the current screen's UI (kept in the screen's field ui), once it is still: at its middle, or
    // at the height asked (a fraction of its own).
    public static void Tap(string ui, string control, float y = 0.5f) => Tap(At(ui, control, y));

    public static Vector2 At(string ui, string control, float y = 0.5f)
    {
        UI.control c = On(() => ((UI)F(game.manager.getCurrentScreen(), ui)).getControl(control));
        Until(() => ((Vector2)F(c, "moveSpeed")).Length() < 0.1f && ((float)F(c, "springPower") == 0 || (c.getEndPosition() - c.getPosition()).Length() < 1), 200);
        return On(() => c.getPosition() + new Vector2(c.getTexture().Width / 2, c.getTexture().Height * y));
    }

    // A key of the desktop's keyboard: Escape is Android's Back (read once per press), Left/Right tilt the device.
    public static void Press(Keys key, bool down)
    {
        List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        On(() => { if (down) keys.Add(key); else keys.Remove(key); });
        Frames(1);
    }

    public static void Back()
    {
        Press(Keys.Escape, true);
        Press(Keys.Escape, false);
        Frames(1);
    }

    // Waits for a banner's text on the console.
    public static void Shown(string text)
    {
        for (int i = 0; i < 400 && !Text.Contains("[TextView] " + text); i++)
            Thread.Sleep(25);
        Assert.Contains("[TextView] " + text, Text);
    }

    static FieldInfo Field(object owner, string name)
    {
        for (Type t = owner.GetType(); ; t = t.BaseType)
            if (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) is FieldInfo f)
                return f;
    }

    public static object F(object owner, string field) => Field(owner, field).GetValue(owner);
    public static void S(object owner, string field, object value) => Field(owner, field).SetValue(owner, value);
    public static int Int(string key) => On(() => gameSettings.GetValueOrDefault<int>(key, -1, Game.Activity));
    public static bool Has(string key) => On(() => gameSettings.keyExists(key, Game.Activity));
    public static void Put(string key, object value) => On(() => gameSettings.AddOrUpdateValue(key, value, Game.Activity));

    // A fresh start at the main menu: no saves or settings, trial, unpaid store.
    public static void Menu(params (string key, object value)[] saved)
    {
        Reset(saved);
        Frames(40);
    }

    static void Reset((string key, object value)[] saved)
    {
        On(() =>
        {
            File.Delete(Path.Combine(prefs, nameof(MonsterUpAdventuresActivity) + ".prefs"));
            lock (Console2.Sync)
                Console2.Out.GetStringBuilder().Clear();
            foreach (ParticleSystem p in game.Components.OfType<ParticleSystem>().ToList())
                game.Components.Remove(p);
            MonsterUpAdventures.isTrial = Guide.IsTrialMode;
            InAppBillingHandler.SimulatePurchased = false;
            TouchPanel.EnabledGestures = GestureType.None;
            ((List<screen>)F(game.manager, "screens")).Clear();
            S(game.manager, "currentScreen", -1);
            foreach (var (key, value) in saved)
                gameSettings.AddOrUpdateValue(key, value, Game.Activity);
            game.manager.addScreen(new mainMenuScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
        });
    }

    // Saved games -> slot 1 -> the map, as a player gets there.
    internal static mapScreen Map(params (string key, object value)[] saved)
    {
        Menu(saved);
        Tap("menuUI", "play");
        Tap("chooseGameUI", "select");
        Until(() => game.manager.getCurrentScreenName() == "mapScreen");
        Frames(10);
        return (mapScreen)Current;
    }

    // Where a player taps a stage's icon on the map.
    internal static Vector2 Icon(mapScreen map, int stage) => On(() => ((List<levelIcon>)F(map, "levels"))[stage].getPosition() + (Vector2)F(map, "mapScroll") + new Vector2(5, 5));

    // The map's shop icon, then Shop (tapped low: see the map test in Jobs), then the second monster of the shop's carousel.
    internal static screen Shop()
    {
        mapScreen map = Map();
        Tap(Icon(map, 0));
        Tap("mapUI", "shop", 0.9f);
        Until(() => game.manager.getCurrentScreenName() == "shop");
        Frames(30);
        Swipe(new Vector2(300, 250), new Vector2(240, 250));
        Frames(40);
        return Current;
    }

    // A level started as the map starts it, the countdown skipped.
    internal static mainGameScreen Level(int level, int hero = 1, params (string key, object value)[] saved)
    {
        Reset(saved);
        mainGameScreen s = On(() =>
        {
            MonsterUpAdventures.currentSavedGame = 1;
            mainGameScreen gs = new mainGameScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm);
            game.manager.addScreen(gs);
            game.manager.switchToScreen("gameScreen", true);
            gs.setMultiplayer(false);
            gs.setLevel(level);
            gs.setHeroID(hero);
            gs.loadSpecifics();
            gs.levelName = "level " + level;
            S(gs, "countDownTimer", 1);
            return gs;
        });
        Frames(3);
        return s;
    }

    // Ends a level's climb: every platform but the last two is gone.
    internal static void Climb(mainGameScreen s) => On(() => s.platforms.RemoveRange(2, s.platforms.Count - 2));
}
