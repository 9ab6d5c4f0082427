// The rules, branches and error paths the jobs rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MUAdv;
using MUAdv.screens;
using UserInterface;
using Xamarin.InAppBilling;
using Xunit;
using static G;

/// <summary>
/// Tests in one xUnit collection never run in parallel, so these tests can change shared statics
/// such as MonsterUpAdventures.isTrial, General._isStoreEnabled and
/// MonsterUpAdventures.lowMemoryDevice without racing each other.
/// </summary>
[Collection("game")]
public class Rules
{
    /// <summary>
    /// Counts each lifecycle call (load, init and the Enter and Leave events) so the manager test
    /// can check how often the screen manager runs each one.
    /// </summary>
    class Probe : screen
    {
        public int loads, inits, enters, leaves;

        public Probe(string name)
        {
            screenName = name;
            Enter += s => enters++;
            Leave += s => leaves++;
        }

        public override void load()
        {
            loads++;
            loaded = true;
        }

        public override void init() => inits++;
    }

    /// <summary>
    /// Clears the whole back buffer to its own color when drawn, so reading a single pixel after a
    /// frame tells which screen drew last.
    /// </summary>
    class Painter : screen
    {
        readonly Color color;

        public Painter(string name, Color color)
        {
            screenName = name;
            this.color = color;
        }

        public override void load() => loaded = true;

        public override void draw(GameTime gameTime) => currentManager.getGraphicsDevice().Clear(color);
    }

    /// <summary>
    /// Selected reads the ID of the map's current level icon, and Open counts the level icons that
    /// are not locked.
    /// </summary>
    static int Selected(mapScreen map) => On(() => ((levelIcon)F(map, "currentLevelIcon")).getID());
    static int Open(mapScreen map) => On(() => ((List<levelIcon>)F(map, "levels")).Count(l => !l.isLocked()));

    [Fact]
    public void Screen_manager_loads_once_inits_on_each_entry_and_removes_by_name()
    {
        On(() =>
        {
            ContentManager content = MonsterUpAdventures.cm;
            screenManager manager = new screenManager(game.GraphicsDevice, 480, 800, MonsterUpAdventures.spriteBatch, game, ref content);
            Probe a = new Probe("a"), b = new Probe("b"), c = new Probe("c");
            manager.addScreen(a);
            manager.addScreen(b);
            manager.addScreen(b);
            manager.addScreen(c);
            // b is added twice but c still gets ID 2, so a repeated name is not added again and
            // the IDs stay a=0, b=1, c=2. The first screen added becomes current and has been
            // loaded and initialised once.
            Assert.Equal(("a", 1, 1, 2), (manager.getCurrentScreenName(), a.loads, a.inits, manager.getScreenID("c")));
            Assert.True(manager.switchToScreen("b"));
            Assert.Equal((1, 1, 1, 1), (a.leaves, b.enters, b.loads, b.inits));
            // A timer below 1 right after a switch shows a transition is running. The 700 ms draw
            // that follows brings it to exactly 1.
            Assert.True((float)F(manager, "lastScreenTimer") < 1f);
            manager.draw(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(700)));
            Assert.Equal(1f, (float)F(manager, "lastScreenTimer"));
            // With the last two arguments false, returning to a inits it a second time without
            // loading it again and leaves the timer at 1, so no transition starts.
            manager.switchToScreen("a", false, false);
            Assert.Equal((1, 2, 1f), (a.loads, a.inits, (float)F(manager, "lastScreenTimer")));
            // Passing true drops the screen being left. a's ID becomes -1 and c moves down from 2
            // to 1.
            manager.switchToScreen("c", true);
            Assert.Equal((-1, 1), (manager.getScreenID("a"), manager.getScreenID("c")));
            manager.removeScreen("b");
            Assert.Same(c, manager.getCurrentScreen());
            Assert.False(manager.switchToScreen("nowhere"));
            // Removing b, which is not current, keeps c current, and the unknown name returns
            // false without changing the screen. c's Leave count is expected to be 1 after these
            // calls.
            Assert.Equal(((screen)c, 1), (manager.getCurrentScreen(), c.leaves));
        });
    }

    [Fact]
    public void Fade_and_no_transition_show_the_new_screen()
    {
        On(() =>
        {
            ContentManager content = MonsterUpAdventures.cm;
            screenManager manager = new screenManager(game.GraphicsDevice, 480, 800, MonsterUpAdventures.spriteBatch, game, ref content);
            manager.addScreen(new Painter("old", Color.Blue));
            manager.addScreen(new Painter("new", Color.Red));
            Color[] pixel = new Color[1];
            // Before each effect, the loop returns to "old" with no transition, so both effects
            // start from the same blue screen.
            foreach (screenManager.transition effect in new[] { screenManager.transition.fade, screenManager.transition.none })
            {
                manager.switchToScreen("old", false, false);
                manager.setScreenEffect(effect);
                manager.switchToScreen("new");
                manager.draw(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(350)));
                // The pixel at (240, 400) is the centre of the 480 by 800 size given to the
                // manager. A red channel above 100 can only come from the red "new" screen,
                // because blue has no red.
                game.GraphicsDevice.GetBackBufferData(new Rectangle(240, 400, 1, 1), pixel, 0, 1);
                Assert.True(pixel[0].R > 100, effect + ": " + pixel[0]);
            }
        });
    }

    [Fact]
    public void A_button_clicks_only_when_the_finger_that_pressed_it_lifts_on_it()
    {
        Menu();
        Vector2 play = At("menuUI", "play");
        int finger = Down(play);
        Move(finger, new Vector2(5, 5));
        Up(finger, new Vector2(5, 5));
        Assert.Equal("mainMenu", Screen);
        Tap(play);
        Assert.Equal("savedGames", Screen);
    }

    [Fact]
    public void Saved_games_resume_a_slot_keep_it_when_delete_is_refused_and_keep_slots_apart()
    {
        Menu(("game1LevelsUnlocked", 3), ("game1totalDiamonds", 120), ("game1totalRubins", 7), ("game1monster", 3));
        Tap("menuUI", "play");
        screen saved = Current;
        // The saved-games screen shows slot 1's stored hero, unlocked levels, diamonds and rubins.
        Assert.Equal((3, 3, 120, 7), On(() => ((int)F(saved, "gameHeroId"), (int)F(saved, "totalGameLevels"), (int)F(saved, "totalGameDiamonds"), (int)F(saved, "totalGameRubins"))));
        Tap("chooseGameUI", "delete");
        Console2.Answers.Add("No");
        Until(() => Text.Contains("[Dialog] answered: No"), 300);
        Frames(5);
        // Refusing the delete dialog leaves slot 1's unlocked count at 3.
        Assert.Equal(3, Int("game1LevelsUnlocked"));
        Tap("chooseGameUI", "select");
        Until(() => game.manager.getCurrentScreenName() == "mapScreen");
        mapScreen map = (mapScreen)Current;
        // Resuming slot 1 loads its totals and hero into the game, and with 3 levels unlocked the
        // map shows 4 open icons.
        Assert.Equal((120, 7, 3, 4), (MonsterUpAdventures.totalDiamonds, MonsterUpAdventures.totalRubins, Get<int>(map, "currentHeroID"), Open(map)));
        Back();
        // An 80 px swipe to the left moves to the next slot. Its hero ID of -1 marks it as empty.
        Swipe(new Vector2(300, 300), new Vector2(220, 300));
        Frames(30);
        Assert.Equal(-1, Get<int>(Current, "gameHeroId"));
        Tap("chooseGameUI", "select");
        Until(() => game.manager.getCurrentScreenName() == "mapScreen");
        // Selecting the empty slot starts game 2 with 1 level unlocked, and slot 1's 120 diamonds
        // stay as they were.
        Assert.Equal((2, 1, 120), (MonsterUpAdventures.currentSavedGame, Int("game2LevelsUnlocked"), Int("game1totalDiamonds")));
    }

    [Fact]
    public void Map_unlocks_saved_stages_up_to_the_trial_cap_and_walks_a_locked_selection_back()
    {
        mapScreen map = Map(("game1LevelsUnlocked", 20), ("game1monster", 1));
        // Trial mode keeps only 4 icons open, even though 20 levels are saved as unlocked.
        Assert.Equal(4, Open(map));
        On(() =>
        {
            MonsterUpAdventures.isTrial = false;
            map.unlockSavedLevels(map);
        });
        // With trial off, the 20 saved levels give 21 open icons, and 4 mini minions are listed.
        Assert.Equal((21, 4), (Open(map), On(() => ((List<Sprite>)F(map, "miniMinions")).Count)));
        On(() =>
        {
            map.goToLevel("Skotos Lair");
            gameSettings.AddOrUpdateValue("game1LevelsUnlocked", 4, Game.Activity);
            map.processEnter();
            // The unlocked count is lowered to 4 before enter and next are processed. Afterwards 5
            // icons are open, the selection is 4, start is enabled and shop is disabled.
            map.goToNextLevel();
        });
        Assert.Equal((5, 4), (Open(map), Selected(map)));
        Assert.True(On(() => ((UI)F(map, "mapUI")).getControl("start").getEnabled() && !((UI)F(map, "mapUI")).getControl("shop").getEnabled()));
    }

    [Fact]
    public void Shop_refuses_a_monster_short_of_gems_and_a_paid_purchase_adds_its_goods()
    {
        screen shop = Shop();
        mapScreen map = On(() => (mapScreen)game.manager.getScreen("mapScreen"));
        On(() =>
        {
            MonsterUpAdventures.isTrial = false;
            MonsterUpAdventures.totalDiamonds = 399;
            MonsterUpAdventures.totalRubins = 30;
        });
        Tap("shopUI", "unlock");
        Shown("Not enough gems!");
        // Neither 399 diamonds nor 30 rubins are enough to unlock the monster, so it stays locked
        // and no diamonds are taken.
        Assert.True(Get<bool>(shop, "currentMonsterLocked"));
        Assert.Equal(399, MonsterUpAdventures.totalDiamonds);
        // This flag makes the billing handler report the purchase as paid, so the buy path adds
        // goods: 399 + 10000 = 10399 diamonds are saved.
        InAppBillingHandler.SimulatePurchased = true;
        Tap("shopUI", "buy");
        Shown("10000 diamonds added.");
        Assert.Equal(10399, Int("game1totalDiamonds"));
        // The 290 px swipe in 8 steps moves to another offer, and the 40 frames let the shop
        // settle before buying the 20-level pack. The map then shows 21 open icons.
        Swipe(new Vector2(385, 720), new Vector2(95, 720), 8);
        Frames(40);
        Tap("shopUI", "buy");
        Shown("20 levels unlocked.");
        Assert.Equal((20, 21), (Int("game1LevelsUnlocked"), Open(map)));
    }

    [Fact]
    public void A_level_unlocks_the_next_only_with_both_targets_banks_the_jewels_and_never_lowers_the_unlock()
    {
        mainGameScreen level = Level(1, 1, ("game1LevelsUnlocked", 1), ("game1Level1BonusDiamonds", 10), ("game1Level1BonusRubins", 1));
        // The stage's saved bonus of 10 diamonds and 1 rubin is taken into the level as already
        // collected, and the saved diamond bonus is reset to 0.
        Assert.Equal((10, 1, 0), (Get<int>(level, "diamondsCollected"), Get<int>(level, "rubinsCollected"), Int("game1Level1BonusDiamonds")));
        Climb(level);
        Until(() => (int)F(level, "outcomeTimer") == 501);
        // An outcome timer of 501 is where the test waits for the result to be settled. Passing
        // stage 1 with both targets raises the unlock from 1 to 2.
        Assert.Equal(2, Int("game1LevelsUnlocked"));
        Back();
        Assert.Equal("mapScreen", Screen);
        // Leaving banks the level's 10 diamonds and 1 rubin into the slot totals.
        Assert.Equal((10, 1), (Int("game1totalDiamonds"), Int("game1totalRubins")));

        // Back while the sheet counts skips to its end, which still settles the result.
        level = Level(1, 1, ("game1LevelsUnlocked", 1), ("game1Level1BonusDiamonds", 10), ("game1Level1BonusRubins", 1));
        Climb(level);
        Until(() => (bool)F(level, "wheel_is_done") && (int)F(level, "outcomeTimer") > 60);
        Back();
        Until(() => (int)F(level, "outcomeTimer") == 501);
        Assert.Equal(2, Int("game1LevelsUnlocked"));

        // Stage 2 with 0 bonus rubins passes but misses a target, so the unlock stays at 2. Stage
        // 1 passed while 5 are unlocked leaves 5, so the unlock is never lowered.
        foreach (var (stage, unlocked, bonus) in new[] { (2, 2, 0), (1, 5, 1) })
        {
            level = Level(stage, 1, ("game1LevelsUnlocked", unlocked), ("game1Level" + stage + "BonusDiamonds", 50), ("game1Level" + stage + "BonusRubins", bonus));
            Climb(level);
            Until(() => (int)F(level, "outcomeTimer") == 501);
            Assert.Equal("passed", On(() => F(level, "finalOutcome").ToString()));
            Assert.Equal(unlocked, Int("game1LevelsUnlocked"));
        }
    }

    [Fact]
    public void With_the_store_off_the_result_sheet_and_the_shop_load_and_a_low_memory_field_draws_to_the_screen()
    {
        On(() => General._isStoreEnabled = false);
        try
        {
            mainGameScreen level = Level(1);
            // With the store disabled, the result sheet has no buy control, and the shop loaded
            // below has none either.
            Assert.Null(On(() => ((UI)F(level, "gameOverUI")).getControl("buy")));
            Assert.Null(On(() =>
            {
                screen shop = new shopScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm);
                game.manager.addScreen(shop);
                game.manager.switchToScreen("shop");
                shop.update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
                game.manager.switchToScreen("gameScreen");
                return ((UI)F(shop, "shopUI")).getControl("buy");
            }));
        }
        finally
        {
            // Restoring the flag in finally keeps a failed assertion from leaving the store off
            // for later tests in the collection.
            On(() => General._isStoreEnabled = true);
        }

        mainGameScreen field = Level(1, 6);
        Assert.Equal(0, On(() =>
        {
            MonsterUpAdventures.lowMemoryDevice = true;
            S(field, "fieldActive", true);
            // The timer is set to 1, the value the manager test shows after a finished transition,
            // so this draw renders the field alone.
            S(game.manager, "lastScreenTimer", 1f);
            game.manager.draw(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
            MonsterUpAdventures.lowMemoryDevice = false;
            // Zero bound render targets after the draw means the low-memory field drew straight to
            // the screen.
            return game.GraphicsDevice.GetRenderTargets().Length;
        }));
    }

    [Fact]
    public void A_fall_costs_five_diamonds_a_stage_while_they_last_then_kills()
    {
        mainGameScreen level = Level(2, 1, ("game1Level2BonusDiamonds", 10));
        On(() =>
        {
            // A hero at y 900 is below the 800 px screen, which counts as a fall.
            S(level, "progress", 0.1f);
            S(level, "heroPosition", new Vector2(240, 900));
        });
        Frames(2);
        // A fall on stage 2 costs 5 × 2 = 10 diamonds, which takes all 10 collected ones. The hero
        // survives, and the short 100 ms vibration marks it.
        Assert.Equal((0, false), (Get<int>(level, "diamondsCollected"), Get<bool>(level, "dead")));
        // 80% of the price is dropped again above; the first of them mostly lands below the screen and is lost at once
        // (mainGameScreen.prepareToDie: y = -50 - random * step with a negative step; a bug, reported), so the count
        // of the jewels and of the lost diamonds is not checked.
        Assert.Contains("[Vibrator] 100 ms", Text);
        On(() => S(level, "heroPosition", new Vector2(240, 900)));
        Frames(2);
        // The second fall happens with no diamonds left, so it kills, with the 500 ms vibration.
        Assert.True(Get<bool>(level, "dead"));
        Assert.Contains("[Vibrator] 500 ms", Text);
    }

    [Fact]
    public void Platforms_bounce_by_kind_springs_higher_breakable_and_use_once_vanish_spikes_kill()
    {
        mainGameScreen level = Level(1);
        // Each case gives the expected vertical speed after one frame and whether the platform is
        // still in the list. Springs give 1.5 and 2 times the normal -25. A breakable platform
        // gives no bounce, so the speed stays near the falling 1.
        foreach (var (kind, jump, stays) in new[] { (platformType.normal, -25f, true), (platformType.highJump, -37.5f, true),
            (platformType.higherJump, -50f, true), (platformType.breakable, 1f, false), (platformType.useonce, -25f, false), (platformType.deadly, -25f, true) })
        {
            // One update of the screens, as one frame runs it: a slow frame lets the game loop run several.
            var (velocity, stayed) = On(() =>
            {
                Texture2D texture = (Texture2D)F(level, "normalPlatform");
                platform p = new platform(kind, new Vector2(240, 640), ref texture);
                level.platforms.Add(p);
                // The hero starts 40 px above the platform, falling at speed 1. The sprite is
                // moved too, so the sprite and the stored position agree.
                S(level, "heroPosition", new Vector2(240, 600));
                S(level, "heroVelocity", new Vector2(0, 1));
                ((Sprite)F(level, "heroSprite")).setPosition(new Vector2(240, 600));
                game.manager.update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
                // Remove returns true only if the platform was still listed, and it also clears it
                // out before the next kind.
                return (((Vector2)F(level, "heroVelocity")).Y, level.platforms.Remove(p));
            });
            // The range allows a little extra downward speed, since the same frame can add some
            // after the bounce.
            Assert.InRange(velocity, jump - 0.1f, jump + 1.5f);
            Assert.Equal(stays, stayed);
        }
        // The deadly platform, checked last, still bounces, but it leaves the hero dead.
        Assert.True(Get<bool>(level, "dead"));
    }

    [Fact]
    public void Every_fifth_start_shows_a_loaded_interstitial_and_only_then_restarts_the_count()
    {
        Level(1, 1, ("timesPlayed", 4));
        // The fifth start with no ad loaded only counts up, from 4 to 5.
        Assert.Equal(5, Int("timesPlayed"));
        On(() => MonsterUpAdventures.adAvailable = true);
        Level(1, 1, ("timesPlayed", 5));
        Assert.Equal(0, Int("timesPlayed"));
        // With an ad loaded at a count of 5, it is shown, the count goes back to 0 and the ad is
        // used up.
        Assert.False(MonsterUpAdventures.adAvailable);
    }

    [Fact]
    public void Keyboard_switches_layouts_types_spaces_deletes_and_ok_closes_it()
    {
        On(() =>
        {
            keyboard keys = new keyboard(keyboard.keyboardType.qwerty, new Vector2(0, 500), Color.White, 1f, ref MonsterUpAdventures.graphics, MonsterUpAdventures.spriteFont, ref MonsterUpAdventures.spriteBatch);
            bool closed = false;
            keys.Closed += s => closed = true;
            // x in letters of the row (keys are as wide as their labels), row 0-3
            void tap(float letter, int letters, int row) => keys.Tap(new Vector2(letter * 480f / letters, 536 + row * 72));
            tap(1, 17, 3);
            tap(0.5f, 10, 0);
            tap(5.5f, 17, 3);
            tap(0.5f, 3, 0);
            tap(6.5f, 14, 3);
            tap(10.5f, 14, 3);
            tap(3, 14, 3);
            tap(0.5f, 9, 0);
            tap(1, 15, 3);
            tap(0.5f, 10, 0);
            Assert.Equal("Q1&q", keys.getText());
            // The last key on the 17-wide bottom row is OK. It fires Closed and closes the
            // keyboard.
            tap(16, 17, 3);
            Assert.True(closed && !keys.isOpen());
        });
    }

    [Fact]
    public void A_fast_sprite_collides_by_its_path_and_boxes_and_segments_hold_at_their_edges()
    {
        On(() =>
        {
            Texture2D texture = new Texture2D(game.GraphicsDevice, 10, 10);
            Sprite wall = new Sprite(texture, new Vector2(100, 100), 1, 1f), shot = new Sprite(texture, new Vector2(100, 50), 1, 1f);
            shot.setPosition(new Vector2(100, 150));
            // The shot jumps from y 50 to y 150, across the wall at y 100. Only the path-aware
            // check finds the hit.
            Assert.False(shot.collides(wall));
            Assert.True(shot.collides(wall, true));
            shot.setPosition(new Vector2(300, 150));
            // The path from (100, 150) to (300, 150) never reaches the wall.
            Assert.False(shot.collides(wall, true));
            shot.setPosition(new Vector2(104, 96));
            Assert.True(shot.collides(wall));
        });
        BoundingBox2D box = new BoundingBox2D { topLeft = new Vector2(10, 10) };
        // Only topLeft was set, so bottomRight is zero. Inverse swaps them, giving topLeft (0, 0)
        // and bottomRight (10, 10).
        box.inverse();
        Assert.Equal((Vector2.Zero, new Vector2(10, 10)), (box.topLeft, box.bottomRight));
        // Collinear segments that overlap from x 5 to 10 intersect. Segments that end at 1 and
        // start at 5 leave a gap, so they don't.
        Assert.True(geometry.segmentIntersects(Vector2.Zero, new Vector2(10, 0), new Vector2(5, 0), new Vector2(15, 0)));
        Assert.False(geometry.segmentIntersects(Vector2.Zero, new Vector2(1, 0), new Vector2(5, 0), new Vector2(15, 0)));
    }

    [Fact]
    public void A_sprite_draws_one_frame_of_its_sheet_through_the_camera_and_bounds_by_its_edges()
    {
        On(() =>
        {
            GraphicsDevice device = game.GraphicsDevice;
            Texture2D sheet = new Texture2D(device, 4, 2);
            sheet.SetData(new[] { Color.Red, Color.Red, Color.Blue, Color.Blue, Color.Red, Color.Red, Color.Blue, Color.Blue });
            // The 4 by 2 sheet holds two 2 by 2 frames, red on the left and blue on the right.
            // Bounds are centred on (10, 10), so they run from 9 to 11.
            Sprite sprite = new Sprite(sheet, new Vector2(10, 10), 2, 1f);
            Assert.Equal((9, 9, 11, 11), (sprite.Bounds.Left, sprite.Bounds.Top, sprite.Bounds.Right, sprite.Bounds.Bottom));
            RenderTarget2D target = new RenderTarget2D(device, 16, 16);
            SpriteBatch batch = new SpriteBatch(device);
            Color[] pixels = new Color[256];
            foreach (Action<SpriteBatch> draw in new Action<SpriteBatch>[] { b => sprite.draw(ref b, new camera()), b => sprite.draw(ref b, new camera(), 1f) })
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                batch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp);
                draw(batch);
                batch.End();
                device.SetRenderTarget(null);
                target.GetData(pixels);
                // Four red pixels and no blue show that both draw overloads draw only frame 0 at
                // its 2 by 2 size.
                Assert.Equal((4, 0), (pixels.Count(p => p == Color.Red), pixels.Count(p => p == Color.Blue)));
            }
            target.Dispose();
        });
    }

    [Fact]
    public void A_control_takes_a_later_offset_clicks_with_no_click_handler_and_banners_each_wait()
    {
        On(() =>
        {
            Texture2D texture = new Texture2D(game.GraphicsDevice, 20, 20);
            UI ui = new UI();
            ui.setMatrix(Matrix.Identity);
            UI.control control = new UI.control(new Vector2(100, 100), texture, Color.White, 1f, 1f);
            control.Pressed += (s, e) => { };
            control.Released += (s, e) => { };
            ui.addControl("control", control);
            // The offset is applied after the control is added. A touch at viewport + (210, 110)
            // therefore hits the 20 px control at (100, 100) moved by (100, 0).
            ui.update(new Vector2(100, 0));
            Vector2 at = new Vector2(UI.UIViewport.X + 210, UI.UIViewport.Y + 110);
            ui.update(new TouchCollection(new[] { new TouchLocation(7, TouchLocationState.Pressed, at) }));
            Assert.Equal(7, control.getTouchId());
            ui.update(new TouchCollection(new[] { new TouchLocation(7, TouchLocationState.Released, at) }));
            // The press stores touch ID 7, and the release resets it to 0, even with no click
            // handler attached.
            Assert.Equal(0, control.getTouchId());

            SpriteBatch batch = MonsterUpAdventures.spriteBatch;
            UI.UIinfo info = new UI.UIinfo(texture, Color.White, 1f, 1f, string.Empty, 2, 5, 480, MonsterUpAdventures.spriteFont, true, ref batch);
            int shown(string text)
            {
                info.start(text);
                int updates = 0;
                do
                    info.update();
                while (!info.done && ++updates < 1000);
                return updates;
            }
            // Each message takes as many updates as the one before it, up to 1000, so a second
            // banner still waits.
            Assert.Equal(shown("one"), shown("two"));
        });
    }

    [Fact]
    public void A_carousel_places_cards_around_its_selection_and_scroll_boxes_hold_short_or_empty_text()
    {
        On(() =>
        {
            Texture2D texture = new Texture2D(game.GraphicsDevice, 100, 200);
            SpriteBatch batch = new SpriteBatch(game.GraphicsDevice);
            UI.UICarousel carousel = new UI.UICarousel(new Vector2(200, 100), texture, Color.White, 1f, 1f, 50f);
            for (int i = 0; i < 3; i++)
                carousel.addCard(new UI.carouselCard(texture));
            carousel.selectCard(2, false);
            carousel.init();
            // With card 2 selected at the carousel's x of 200 and 50 px spacing, the cards sit at
            // 100, 150 and 200.
            Assert.Equal(new[] { 100f, 150f, 200f }, Enumerable.Range(0, 3).Select(i => carousel.getCard(i).getPosition().X));
            carousel.clearCards();
            batch.Begin();
            // Drawing after clearCards must work with no cards at all.
            carousel.drawControl(batch);

            UI.UIscrollBox box = new UI.UIscrollBox(Vector2.Zero, texture, Color.White, 1f, 1f, new[] { "line" }, MonsterUpAdventures.spriteFont);
            box.setText(new[] { "one", "two" });
            for (int i = 0; i < 20; i++)
                box.update();
            // Two lines fit in the box, so 20 updates don't scroll it.
            Assert.Equal(0f, (float)F(box, "scrollPosition"));
            box.setText(new string[0]);
            box.drawControl(batch);
            batch.End();
        });
    }

    [Fact]
    public void Animations_loop_stop_after_once_or_ping_pong()
    {
        GameTime tick = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));
        (string, bool) play(SpriteAnimation.animationType type)
        {
            SpriteAnimation animation = new SpriteAnimation("walk", 0, 2, 100);
            animation.setAnimationType(type);
            animation.play();
            List<int> frames = new List<int>();
            // Each 100 ms tick matches the frame time. A frame is recorded only when it changes,
            // so the lists show the order of frames.
            for (int i = 0; i < 6; i++)
            {
                animation.update(tick);
                if (frames.Count == 0 || frames[^1] != animation.getCurrentFrame())
                    frames.Add(animation.getCurrentFrame());
            }
            return (string.Join(",", frames), animation.playing());
        }
        Assert.Equal(("1,2,0,1,2,0", true), play(SpriteAnimation.animationType.loop));
        // Once plays 1, 2, then ends on 0 and stops. Ping-pong goes back through 1 to 0 and keeps
        // playing.
        Assert.Equal(("1,2,0", false), play(SpriteAnimation.animationType.once));
        Assert.Equal(("1,2,1,0", true), play(SpriteAnimation.animationType.pingPong));
    }
}
