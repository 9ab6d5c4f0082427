// One test per job of the program, each as a player or the program reaches it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using MUAdv;
using MUAdv.screens;
using UserInterface;
using Xamarin.Controls;
using Xunit;
using static G;

/// <summary>
/// Puts every test on the one game that G starts. Parallel runs are off for the assembly, so tests
/// take turns on shared statics; most begin with Menu, Map, Level or Shop, which reset the screens
/// and saves first.
/// </summary>
[Collection("game")]
public class Jobs
{
    [Fact]
    public void Start_runs_the_game_at_the_main_menu_with_its_music()
    {
        // startScreen and startMusic were taken by G's constructor two frames after launch, before
        // any reset, so this holds whichever test ran earlier.
        Assert.Equal("mainMenu", startScreen);
        Assert.True(startMusic);
        // Game.Activity is the newest AndroidGameActivity, and the launcher created the activity
        // marked as main launcher.
        Assert.IsType<MonsterUpAdventuresActivity>(Game.Activity);
        Assert.NotNull(AlertCenter.Default.statusBarView);
        Assert.NotNull(MonsterUpAdventuresActivity.adView);
    }

    [Fact]
    public void Main_menu_opens_saved_games_settings_about_and_back_leaves()
    {
        Menu();
        // Each button must open its screen at once, and Back must return to the main menu.
        foreach (var (button, name) in new[] { ("play", "savedGames"), ("settings", "settings"), ("about", "about") })
        {
            Tap("menuUI", button);
            Assert.Equal(name, Screen);
            Back();
            Assert.Equal("mainMenu", Screen);
        }
        bool leaving = false;
        // Back on the main menu leads to Exiting; cancelling it keeps the shared game alive for
        // later tests.
        EventHandler<ExitingEventArgs> stay = (s, e) => { leaving = true; e.Cancel = true; };
        game.Exiting += stay;
        Back();
        // Menu runs while the handler is still attached, so a late Exiting is cancelled too, and
        // the next test finds a rebuilt main menu.
        Menu();
        game.Exiting -= stay;
        Assert.True(leaving);
    }

    [Fact]
    public void Settings_switches_and_volume_are_applied_saved_and_in_force()
    {
        Menu();
        Tap("menuUI", "settings");
        // A fresh start has music on, so one tap turns it off; both the saved value and the player
        // must show that.
        Tap("settingsUI", "music");
        Assert.False(On(() => gameSettings.GetValueOrDefault<bool>("music", true, Game.Activity)));
        Assert.NotEqual(MediaState.Playing, On(() => MediaPlayer.State));
        Tap("settingsUI", "vibration");
        Vector2 knob = At("settingsUI", "volume");
        int finger = Down(knob);
        Move(finger, knob - new Vector2(30, 0));
        float dragged = On(() => MediaPlayer.Volume);
        // Dragging the knob 30 px left lowers the volume at once, while the finger is still down.
        Assert.True(dragged < 0.5f);
        // While the finger is down the setting is not yet saved, so the default of 0.5 comes back.
        Assert.Equal(0.5f, On(() => gameSettings.GetValueOrDefault<float>("volume", 0.5f, Game.Activity)));
        Up(finger, knob - new Vector2(30, 0));
        // With -1 as the default, equality proves that Up wrote the dragged volume.
        Assert.Equal(dragged, On(() => gameSettings.GetValueOrDefault<float>("volume", -1f, Game.Activity)));
        Back();
        Assert.Equal("mainMenu", Screen);
        Assert.False(MonsterUpAdventures.music || MonsterUpAdventures.vibration);
        Assert.NotEqual(MediaState.Playing, On(() => MediaPlayer.State));
    }

    [Fact]
    public void About_opens_addresses_and_mails_and_its_carousel_chooses_the_info_page()
    {
        Menu();
        Tap("menuUI", "about");
        foreach (string button in new[] { "facebook", "twitter", "tell", "email", "info" })
            Tap("aboutUI", button);
        Assert.Contains("[StartActivity] Intent { act=android.intent.action.VIEW dat=https://www.facebook.com/pages/example-game-page }", Text);
        Assert.Contains("act=android.intent.action.VIEW dat=https://twitter.com/#!/example_studio }", Text);
        Assert.Contains("act=android.intent.action.VIEW dat=http://www.studio.example }", Text);
        // The tell button's mail has an empty recipient list, while the email button's mail names
        // one address.
        Assert.Contains("act=android.intent.action.SEND typ=message/rfc822 extras={android.intent.extra.EMAIL=[], android.intent.extra.SUBJECT=", Text);
        Assert.Contains("android.intent.extra.EMAIL=[support@studio.example]", Text);
        // A 150 px swipe left moves the carousel to its next page, where info opens a different
        // address.
        Swipe(new Vector2(400, 200), new Vector2(250, 200));
        Frames(40);
        Tap("aboutUI", "info");
        Assert.Contains("dat=http://www.graphics.example }", Text);
        Back();
        Assert.Equal("mainMenu", Screen);
    }

    [Fact]
    public void How_to_play_is_reached_from_about_and_back_returns_there()
    {
        Menu();
        Tap("menuUI", "about");
        // How to play is opened from about, so Back returns to about, not to the main menu.
        Tap("aboutUI", "howtoplay");
        Assert.Equal("howtoplay", Screen);
        Back();
        Assert.Equal("about", Screen);
    }

    [Fact]
    public void Saved_games_create_a_slot_show_it_and_delete_it_after_asking()
    {
        // Play, then select, creates slot 1 with one level unlocked and monster 1.
        Map();
        Assert.Equal(1, Int("game1LevelsUnlocked"));
        Assert.Equal(1, Int("game1monster"));
        Back();
        screen saved = Current;
        Assert.Equal("savedGames", saved.getName());
        Assert.False(Get<bool>(saved, "lastRender"));
        Assert.Equal(1, Get<int>(saved, "gameHeroId"));
        // The dialog only reaches the console; the answer comes through Console.In, whose ReadLine
        // takes from Answers.
        Tap("chooseGameUI", "delete");
        Assert.Contains("[Dialog] Game progress will be lost!", Text);
        Console2.Answers.Add("Yes");
        // Shown waits at most 400 × 25 ms = 10 s for the banner.
        Shown("Game deleted!");
        // Has is the predicate: no key of slot 1 may remain.
        Assert.DoesNotContain(new[] { "game1LevelsUnlocked", "game1monster", "game1totalDiamonds", "game1Level1Diamonds", "game1Level20BestTime" }, Has);
        Frames(5);
        // After a few frames the emptied slot no longer offers delete.
        Assert.False(On(() => ((UI)F(saved, "chooseGameUI")).getControl("delete").isVisible()));
        Back();
        Assert.Equal("mainMenu", Screen);
    }

    [Fact]
    public void Map_caps_trial_selects_walks_scrolls_and_starts_levels_and_the_shop()
    {
        // Five levels unlocked, while Reset keeps trial mode on.
        Menu(("game1LevelsUnlocked", 5), ("game1monster", 1));
        Tap("menuUI", "play");
        Tap("chooseGameUI", "select");
        Until(() => game.manager.getCurrentScreenName() == "mapScreen");
        mapScreen map = (mapScreen)Current;
        List<levelIcon> levels = Get<List<levelIcon>>(map, "levels");
        // Icons at index 1 to 3 are open, but index 4 is locked even though five levels are
        // unlocked in the saves.
        Assert.Equal(new[] { false, false, false, true }, On(() => levels.Skip(1).Take(4).Select(l => l.isLocked()).ToArray()));
        // The tapped icon is locked, and the selection ends on ID 3, the icon at index 3 that the
        // hero walks to.
        Tap(Icon(map, 4));
        Assert.Equal(3, On(() => ((levelIcon)F(map, "currentLevelIcon")).getID()));
        Until(() => (((Vector2)F(map, "heroMapPosition")) - levels[3].getRealPosition()).Length() < 12);
        // A 200 px swipe left must scroll the map more than 100 px.
        Swipe(new Vector2(400, 300), new Vector2(200, 300));
        Assert.True(Get<Vector2>(map, "mapScroll").X < -100);
        Tap("mapUI", "start");
        Until(() => game.manager.getCurrentScreenName() == "gameScreen");
        // Start runs the level that the map had selected.
        Assert.Equal(3, Get<int>(Current, "level"));

        map = Map();
        Tap(Icon(map, 0));
        // Tapped low: a tap on the button's upper part also reaches stage 1's icon (mapScreen.update, within 160 px),
        // which selects stage 1, so Shop starts that level instead (a bug, reported).
        Tap("mapUI", "shop", 0.9f);
        Until(() => game.manager.getCurrentScreenName() == "shop");
        // Back goes from the shop to the map, then from the map to saved games.
        Back();
        Assert.Equal("mapScreen", Screen);
        Back();
        Assert.Equal("savedGames", Screen);
    }

    [Fact]
    public void A_level_counts_down_bounces_steers_pauses_and_quits_to_the_map()
    {
        mapScreen map = Map();
        Tap(Icon(map, 1));
        Tap("mapUI", "start");
        Until(() => game.manager.getCurrentScreenName() == "gameScreen");
        mainGameScreen level = (mainGameScreen)Current;
        // The count was reset, so one start makes it 1.
        Assert.Equal(1, Int("timesPlayed"));
        int countdown = Get<int>(level, "countDownTimer");
        Frames(5);
        // The countdown falls frame by frame; up to 300 frames are allowed for it to reach zero.
        Assert.True(Get<int>(level, "countDownTimer") < countdown);
        Until(() => (int)F(level, "countDownTimer") == 0, 300);
        // Positive Y is downward: the hero first falls, then bounces up off a platform.
        Until(() => ((Vector2)F(level, "heroVelocity")).Y > 0);
        Until(() => ((Vector2)F(level, "heroVelocity")).Y < 0);
        float x = On(() => level.platforms[0].getPosition().X);
        Press(Microsoft.Xna.Framework.Input.Keys.Left, true);
        Until(() => level.platforms[0].getPosition().X > x, 30);
        // The pressed keys are shared static state, so releasing Left keeps later tests from
        // tilting.
        Press(Microsoft.Xna.Framework.Input.Keys.Left, false);
        Back();
        Assert.True(Get<bool>(level, "paused"));
        Tap("gamePauseUI", "sounds");
        // The sounds switch in the pause menu clears both the flag and the saved setting.
        Assert.False(MonsterUpAdventures.SFX || On(() => gameSettings.GetValueOrDefault<bool>("sounds", true, Game.Activity)));
        Tap("gamePauseUI", "quit");
        Assert.Equal("mapScreen", Screen);
    }

    [Fact]
    public void The_wheel_spins_for_each_token_and_pays_its_prize()
    {
        mainGameScreen level = Level(1);
        On(() =>
        {
            Microsoft.Xna.Framework.Graphics.Texture2D token = (Microsoft.Xna.Framework.Graphics.Texture2D)F(level, "token");
            ((List<jewel>)F(level, "jewels")).Add(new jewel(jewelType.token, (Vector2)F(level, "heroPosition"), ref token));
        });
        Frames(3);
        Assert.Equal(1, Get<int>(level, "tokensCollected"));
        // Removing the platforms ends the climb, which leads to the wheel.
        Climb(level);
        while (!Get<bool>(level, "wheel_is_done"))
        {
            // The wheel is ready for a spin when outcomeTimer is 50 and the wheel stands still;
            // the loop stops once wheel_is_done.
            Until(() => (int)F(level, "outcomeTimer") == 50 && (float)F(level, "wheel_rotate_speed") == 0 || (bool)F(level, "wheel_is_done"));
            if (Get<bool>(level, "wheel_is_done"))
                break;
            int tokens = Get<int>(level, "tokensCollected");
            int[] before = Prizes(level);
            // A 300 px swipe to the right, in three moves, spins the wheel.
            Swipe(new Vector2(100, 500), new Vector2(400, 500), 3);
            Assert.NotEqual(0f, Get<float>(level, "wheel_rotate_speed"));
            Until(() => (float)F(level, "wheel_rotate_speed") == 0);
            // Folds the rotation into [0, 2π): for rotation 1.0 rad, angle = 2π − 1 ≈ 5.28, and
            // 5.28 / (π/4) ≈ 6.7 gives sector 6.
            float angle = On(() => MathHelper.TwoPi - (float)F(level, "wheel_rotation") % MathHelper.TwoPi) % MathHelper.TwoPi;
            int[][] prize = { new[] { 0, 3, 0, 0 }, new[] { 10, 0, 0, 0 }, new[] { 0, 5, 0, 0 }, new[] { 0, 0, 0, 0 },
                new[] { 0, 0, 5, 0 }, new[] { 25, 0, 0, 0 }, new[] { 0, 0, 0, 1 }, new[] { 0, 0, 10, 0 } };
            int[] after = Prizes(level);
            // Compares gains of diamonds, rubins and saved bonus diamonds with the sector's prize.
            // Token count after a spin is tokens − 1 + prize, so adding 1 yields the prize; sector
            // 6 gives back one token.
            Assert.Equal(prize[(int)(angle / MathHelper.PiOver4)], before.Zip(after, (b, a) => a - b).Take(3).Append(after[3] - tokens + 1));
        }
    }

    /// <summary>
    /// The columns match prize's: diamonds, rubins, level 1's saved bonus diamonds for slot 1,
    /// tokens.
    /// </summary>
    static int[] Prizes(mainGameScreen level) => On(() => new[] { (int)F(level, "diamondsCollected"), (int)F(level, "rubinsCollected"),
        gameSettings.GetValueOrDefault<int>("game1Level1BonusDiamonds", 0, Game.Activity), (int)F(level, "tokensCollected") });

    [Fact]
    public void Boss_levels_have_four_kinds_and_are_won_by_landing_on_the_boss()
    {
        // Each Level call resets the game; stage 5 comes last, so the rest of the test plays stage
        // 5.
        foreach (var (stage, kind) in new[] { (10, "mirage"), (15, "bomber"), (20, "target"), (5, "simple") })
        {
            mainGameScreen boss = Level(stage);
            Assert.True(Get<bool>(boss, "minionLair"));
            Assert.Equal(kind, On(() => F(boss, "minionType").ToString()));
            Assert.Equal(6, On(() => boss.platforms.Count));
        }
        mainGameScreen level = (mainGameScreen)Current;
        // Waits for the boss to come down below Y = 40.
        Until(() => ((Sprite)F(level, "minionSprite")).getPosition().Y > 40);
        for (int i = 0; i < 600 && Get<bool>(level, "minionIsAlive"); i++)
            On(() =>
            {
                Sprite minion = (Sprite)F(level, "minionSprite");
                // Each frame, up to 600, cuts the shield to one frame so it runs out, then puts
                // the hero 2 px above the boss, falling.
                if ((int)F(level, "minionShieldTimer") > 1)
                    S(level, "minionShieldTimer", 1);
                S(level, "heroPosition", minion.getPosition() - new Vector2(0, 2));
                S(level, "heroVelocity", Vector2.UnitY);
                ((Sprite)F(level, "heroSprite")).setPosition(minion.getPosition() - new Vector2(0, 2));
            });
        Assert.Equal(0, Get<int>(level, "minionLife"));
        // The win is decided once outcomeTimer reaches 501.
        Until(() => (int)F(level, "outcomeTimer") == 501);
        Assert.Equal("passed", On(() => F(level, "finalOutcome").ToString()));
        // Passing stage 5 unlocks stage 6.
        Assert.Equal(6, Int("game1LevelsUnlocked"));
    }

    [Fact]
    public void Restart_runs_the_same_level_and_hero_afresh_each_time()
    {
        // Level 3 with hero 2, so the checks can tell a restart apart from a default start.
        screen level = Level(3, 2);
        for (int i = 0; i < 2; i++)
        {
            Back();
            Tap("gamePauseUI", "restart");
            Assert.Equal("restartScreen", Screen);
            Until(() => game.manager.getCurrentScreenName() == "gameScreen", 200);
            // Arguments are evaluated left to right: the old screen is compared with the new one,
            // and level then keeps the new screen for the next round.
            Assert.NotSame(level, level = Current);
            Assert.Equal((3, 2, "level 3"), On(() => ((int)F(level, "level"), (int)F(level, "heroID"), ((mainGameScreen)level).levelName)));
            // A countdown above 200 means the level started over.
            Assert.True(Get<int>(level, "countDownTimer") > 200);
            // The count stays at 9 every time, because Reset removed every particle system first.
            Assert.Equal(9, On(() => game.Components.OfType<ParticleSystem>().Count()));
        }
    }

    [Fact]
    public void Shop_refuses_unlocks_in_trial_unlocks_and_selects_with_gems_and_the_store_stays_unpaid()
    {
        screen shop = Shop();
        // Shop leaves the carousel on its second monster, at index 1.
        Assert.Equal(1, On(() => ((UI.UICarousel)((UI)F(shop, "shopUI")).getControl("selectMonster")).getSelectedCardIndex()));
        On(() => { MonsterUpAdventures.totalDiamonds = 400; MonsterUpAdventures.totalRubins = 30; });
        Tap("shopUI", "unlock");
        // In trial mode, unlock refuses even with gems in hand.
        Assert.True(Get<bool>(shop, "currentMonsterLocked"));
        Tap("shopUI", "specialpower");
        Shown("Sticks to platforms");
        On(() => MonsterUpAdventures.isTrial = false);
        Tap("shopUI", "unlock");
        Shown("Monster unlocked!");
        // The unlock spent the whole 400 diamonds and 30 rubins that were given.
        Assert.Equal((0, 0), (Int("game1totalDiamonds"), Int("game1totalRubins")));
        Tap("shopUI", "select");
        Shown("Monster changed!");
        Assert.Equal(2, Int("game1monster"));
        Tap("shopUI", "buy");
        Assert.Matches(@"\[Store\] buy \S+\.10kdiamonds: not paid", Text);
        Shown("There was a problem buying the monsters:(");
        Back();
        Assert.Equal("mapScreen", Screen);
        // The map shows the monster chosen in the shop.
        Assert.Equal(2, Get<int>(Current, "currentHeroID"));
    }

    [Fact]
    public void Passing_level_20_shows_the_ending_then_the_main_menu()
    {
        mainGameScreen level = Level(20);
        // A dead boss on stage 20 ends the game, which leads to the ending screen.
        On(() => S(level, "minionIsAlive", false));
        Until(() => game.manager.getCurrentScreenName() == "gameover", 300);
        Back();
        Assert.Equal("mainMenu", Screen);
    }

    [Fact]
    public void Alert_center_shows_banners_one_after_another_and_a_tap_runs_the_action()
    {
        Menu();
        AlertCenter center = AlertCenter.Default;
        // Waits for any banner from earlier tests to finish before timing these two.
        while (center.active)
            System.Threading.Thread.Sleep(20);
        center.TimeToClose = TimeSpan.FromMilliseconds(400);
        bool tapped = false;
        center.PostMessage("One", "first banner", 0);
        // Queued behind the first; only this one carries a tap action.
        center.PostMessage("Two", "second banner", 0, () => tapped = true);
        // 300 ms is shorter than TimeToClose, so only the first banner is up.
        System.Threading.Thread.Sleep(300);
        Assert.Contains("[TextView] first banner", Text);
        Assert.DoesNotContain("[TextView] second banner", Text);
        Shown("second banner");
        // Restores the short close time that the other tests rely on.
        center.TimeToClose = TimeSpan.FromMilliseconds(50);
        string shown = Text;
        // The window is hidden between the two banners, so they are shown one after the other.
        Assert.True(shown.IndexOf("[Window] FrameLayout hidden") is int hidden && hidden > shown.IndexOf("first banner") && hidden < shown.IndexOf("second banner"));
        // A touch on the banner runs its action and hides the view.
        center.statusBarView.DispatchTouchEvent(new MotionEvent());
        Assert.True(tapped);
        Assert.Equal(ViewStates.Invisible, center.statusBarView.Visibility);
    }

    [Fact]
    public void Keyboard_camera_bounding_box_and_geometry_work_when_called()
    {
        Assert.Equal("hi", On(() =>
        {
            keyboard keys = new keyboard(keyboard.keyboardType.qwerty, new Vector2(0, 500), Color.White, 1f, ref MonsterUpAdventures.graphics, MonsterUpAdventures.spriteFont, ref MonsterUpAdventures.spriteBatch);
            // Taps two keys of a QWERTY keyboard laid out at Y = 500.
            keys.Tap(new Vector2(290, 607));
            keys.Tap(new Vector2(360, 537));
            return keys.getText();
        }));
        camera view = new camera();
        // One update moves a quarter of the way: (100, 40) / 4 = (25, 10).
        view.moveTo(new Vector2(100, 40), 4);
        view.update();
        Assert.Equal(new Vector2(25, 10), view.getPosition());
        // The corners are set in reverse, yet (5, 5) counts as inside and (11, 5) outside.
        BoundingBox2D box = new BoundingBox2D { topLeft = new Vector2(10, 10), bottomRight = new Vector2(0, 0) };
        Assert.True(box.contains(new Vector2(5, 5)) && !box.contains(new Vector2(11, 5)));
        // The two diagonals of a 10 × 10 square cross at (5, 5); the two parallel horizontal
        // segments never meet.
        Assert.True(geometry.segmentIntersects(Vector2.Zero, new Vector2(10, 10), new Vector2(0, 10), new Vector2(10, 0)));
        Assert.False(geometry.segmentIntersects(Vector2.Zero, new Vector2(10, 0), new Vector2(0, 5), new Vector2(10, 5)));
    }
}
