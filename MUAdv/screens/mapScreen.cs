/*
 * Runs the world-map screen: a map in two halves that scrolls sideways, a chain of 21 level icons,
 * drifting clouds, bobbing minions, and a hero sprite that walks along the chain to the stage the
 * player taps. load builds the textures, clouds and event subscriptions, then calls init(true),
 * which builds the icons, links them in list order and creates the hero and the two buttons. Each
 * time the screen is entered, the Enter handlers relock every level, unlock the saved count,
 * reread the jewel totals and reset touch input. update handles input, scrolling and walking, and
 * draw reads the shared scroll and selection state. Pressing start or shop captures one map frame
 * offscreen and shrinks it away as 80 tiles, then switches to the game or shop screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Engine;
using MUAdv.screens;
using UserInterface;
using static UserInterface.UI;
using Microsoft.Xna.Framework.Input;

namespace MUAdv.screens {
    class mapScreen : screen {
        /// <summary>
        /// Filled in load with 10 clouds from cloud1 followed by 10 from cloud2. Update moves them
        /// by the frame's scroll change times (1 + cloudsSpeed[i]).
        /// </summary>
        List<Sprite> clouds = new List<Sprite>();
        /// <summary>
        /// Parallel to clouds by index: cloudsSpeed[i] and cloudsMovementRadius[i] belong to
        /// clouds[i], so the three lists must always grow and shrink together.
        /// </summary>
        List<float> cloudsSpeed = new List<float>();
        List<float> cloudsMovementRadius = new List<float>();
        /// <summary>
        /// The left half is drawn at x 0 and the right half at x 480, both offset by mapScroll. The
        /// "2" textures are the alternate frame picked when alt is set, and the locked right-half
        /// variants are used while level 11 is locked.
        /// </summary>
        Texture2D mapLeft, mapRight, mapRightLocked,mapRightLocked2, mapLeft2, mapRight2;
        /// <summary>
        /// alt flips every 51 update calls, which swaps the two map texture sets. showHand shows
        /// the hint hand under level 1 at full opacity.
        /// </summary>
        bool alt = false, showHand =false;
        /// <summary>
        /// Counts update calls and resets to 0 after passing 50.
        /// </summary>
        int altCounter = 0;
        Texture2D shopIcon, levelUnlocked, levelLocked, heroMapSprite, handIcon, arrowIcon, loadingBack, rubin, diamond, cloud1, cloud2;
        Random rand = new Random();
        /// <summary>
        /// handAlpha drops by 0.05 per drawn frame while showHand is false, so a hand starting at 1
        /// fades out in about 20 frames. It starts at 1, so the hand fades in on the first frames
        /// even if showHand was never set. handYoffset is a cosine bob between -15 and +15.
        /// </summary>
        float handAlpha=1,handYoffset;
        /// <summary>
        /// A target the size of the screen. Each frame of the crumble transition draws the whole
        /// map into it before it is sliced into tiles.
        /// </summary>
        RenderTarget2D renderedMap;
        /// <summary>
        /// loading is set by goToGame. While it is true, update returns at once and draw plays the
        /// crumble. lastRender is set after the screen switch so that only the loading background
        /// is drawn. leaveMap clears both flags.
        /// </summary>
        bool loading=false, lastRender=false;
        /// <summary>
        /// The 8x10 grid of 60x80 tiles cut from renderedMap for the crumble transition. It is
        /// built on the first loading frame of each crumble; goToGame disposes the old one.
        /// </summary>
        List<RenderTarget2D> renderedMapPieces=new List<RenderTarget2D>();
        /// <summary>
        /// Grows by deltaTime * 0.035 per drawn frame, and the screen switches once it passes 1. At
        /// about 33 ms per frame, deltaTime is about 1.1 and the timer gains about 0.0385, so the
        /// switch comes after roughly 26 frames.
        /// </summary>
        float loadingTimer=0;

        /// <summary>
        /// Rebuilt by updateMiniMinions. Its entries line up by index with miniMinionsCenter and
        /// miniMinionsSpeed.
        /// </summary>
        List<Sprite> miniMinions = new List<Sprite>();
        /// <summary>
        /// The screen-space X each minion is pulled toward. It is shifted by the same delta as the
        /// map on every scroll.
        /// </summary>
        List<float>  miniMinionsCenter=new List<float>();
        /// <summary>
        /// The horizontal velocity of each minion. It starts at 0, and the pull toward the center
        /// is added to it each update.
        /// </summary>
        List<float> miniMinionsSpeed = new List<float>();
        

        /// <summary>
        /// heroMap is the drawn sprite. heroMapPosition is its position in map coordinates, and it
        /// eases toward the waypoint. The sprite is placed at heroMapPosition + mapScroll + (10,
        /// 30).
        /// </summary>
        Sprite heroMap;
        Vector2 heroMapPosition;
        /// <summary>
        /// X is clamped to the range -480..0, so the view pans exactly the 480-pixel offset of the
        /// right half. Only X is ever changed.
        /// </summary>
        Vector2 mapScroll = Vector2.Zero;
        /// <summary>
        /// Set by a flick and added to mapScroll.X each update.
        /// </summary>
        Vector2 mapScrollSpeed = Vector2.Zero;
        SpriteFont mapFont;
        /// <summary>
        /// Passed on to the game screen or shop screen when the map is left.
        /// </summary>
        int currentHeroID = 1;
        /// <summary>
        /// Built by init(true) with 21 icons whose IDs equal their indices. Index 0 is the shop,
        /// which gets its own icon and leads to the shop screen.
        /// </summary>
        List<levelIcon> levels = new List<levelIcon>();

        /// <summary>
        /// waypointLevelIcon is the waypoint the hero is walking toward right now. currentLevelIcon
        /// is the stage the player selected. The hero steps through the chain one icon at a time
        /// until the two match.
        /// </summary>
        levelIcon waypointLevelIcon, currentLevelIcon;

        /// <summary>
        /// Recreated on every init call, so the start and shop buttons are rebuilt and their
        /// Clicked handlers are added again.
        /// </summary>
        UI mapUI;
        /// <summary>
        /// The time of the previous drawn frame in milliseconds. Zero means no frame has been drawn
        /// yet, which makes the first deltaTime 0.
        /// </summary>
        double previousGameTime;
        /// <summary>
        /// Only sets the screen name. The sb argument is unused, and all content is loaded in load.
        /// </summary>
        public mapScreen(ref SpriteBatch sb, Microsoft.Xna.Framework.Content.ContentManager cm) : base(cm) {
            this.screenName = "mapScreen";
        }

        /// <summary>
        /// Enables ads, turns off touch gestures, and switches with a fade to a newly added
        /// saved-games screen.
        /// </summary>
        public override void handleBackButton() {
            MonsterUpAdventuresActivity.enableAds();
            TouchPanel.EnabledGestures = GestureType.None;
            currentManager.setScreenEffect(screenManager.transition.fade);
            currentManager.addScreen(new savedGamesScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
            currentManager.switchToScreen("savedGames", true);

        }

        /// <summary>
        /// Recreates renderedMap before the base hook runs, so the capture target matches the
        /// current screen size.
        /// </summary>
        public override void initRendertargets() {
            init();
            base.initRendertargets();
        }

        /// <summary>
        /// Disposes the previous capture target, if there is one, before allocating a new one the
        /// size of the screen.
        /// </summary>
        void init() {
            renderedMap?.Dispose();
            renderedMap = new RenderTarget2D(MonsterUpAdventures.graphics.GraphicsDevice, MonsterUpAdventures.screenSizeX, MonsterUpAdventures.screenSizeY);
        }

        /// <summary>
        /// Textures must load before the cloud loop reads mapLeft.Width, and heroMapSprite must be
        /// loaded before init(true) builds the hero sprite from it.
        /// </summary>
        public override void load() {
            init();
            mapLeft = content.Load<Texture2D>("backgrounds/map1");
            mapRight = content.Load<Texture2D>("backgrounds/map2");
            mapLeft2 = content.Load<Texture2D>("backgrounds/map1b");
            mapRight2 = content.Load<Texture2D>("backgrounds/map2b");
            mapRightLocked = content.Load<Texture2D>("backgrounds/map2a_locked");
            mapRightLocked2 = content.Load<Texture2D>("backgrounds/map2b_locked");
            shopIcon = content.Load<Texture2D>("map/shop");
            handIcon = content.Load<Texture2D>("map/hand");
            arrowIcon = content.Load<Texture2D>("map/arrow");
            levelLocked = content.Load<Texture2D>("map/levelLocked");
            levelUnlocked = content.Load<Texture2D>("map/levelUnlocked");
            heroMapSprite = content.Load<Texture2D>("monsters/monster1");
            rubin = content.Load<Texture2D>("jewels/rubin");
            diamond = content.Load<Texture2D>("jewels/diamond");
            cloud1 = content.Load<Texture2D>("map/cloud1");
            cloud2 = content.Load<Texture2D>("map/cloud2");
            loadingBack = content.Load<Texture2D>("backgrounds/loading");


            // Each cloud gets a random X in [0, 4 * mapLeft.Width) and a random Y in [0, 150). The
            // last constructor argument varies between 0.5 and 0.7 per cloud.
            for (int i = 0; i < 10; i++) {
                clouds.Add(new Sprite(cloud1, new Vector2((float)rand.NextDouble() * mapLeft.Width * 4, (float)rand.NextDouble() * 150), 1, 0.5f + (0.2f) * (float)rand.NextDouble()));
                // A random factor in [0, 1) that makes a cloud move between 1x and 2x the scroll
                // delta, which gives the parallax.
                cloudsSpeed.Add((float) rand.NextDouble());
                cloudsMovementRadius.Add((float)rand.NextDouble());
            }
            for (int i = 0; i < 10; i++) {
                clouds.Add(new Sprite(cloud2, new Vector2((float)rand.NextDouble() * mapLeft.Width * 4, (float)rand.NextDouble() * 150), 1, 0.5f + (0.2f) * (float)rand.NextDouble()));
                cloudsSpeed.Add((float)rand.NextDouble());
                cloudsMovementRadius.Add((float)rand.NextDouble());
            }

            mapFont = content.Load<SpriteFont>("fonts/new");

            // Each handler is removed before it is added, so running load again does not subscribe
            // it twice. They run in the order added: lock everything, unlock the saved count, read
            // jewels, then reset gestures.
            Enter -= new screen.EnterScreen(this.lockAllLevels);
            Enter -= new screen.EnterScreen(this.unlockSavedLevels);
            Enter -= new screen.EnterScreen(this.updateJewels);
            Enter -= new screen.EnterScreen(this.resetGestures);
            Enter += new screen.EnterScreen(this.lockAllLevels);
            Enter += new screen.EnterScreen(this.unlockSavedLevels);
            Enter += new screen.EnterScreen(this.updateJewels);
            Enter += new screen.EnterScreen(this.resetGestures);
            // Builds the icons, chain, hero and buttons. It needs the textures above to be loaded
            // already.
            init(true);
            loaded = true;
        }

        /// <summary>
        /// Swaps in the texture for the chosen hero. Before init has created heroMap, only the
        /// field is updated, and init later builds the sprite from that texture.
        /// </summary>
        public void setHeroId(int heroId) {
            heroMapSprite = content.Load<Texture2D>("monsters/monster" + heroId);
            currentHeroID = heroId;
            if (heroMapSprite != null && heroMap!=null) {
                heroMap.setTexture(heroMapSprite);
            }
        }

        /// <summary>
        /// Zeroes both the offset and the flick speed, so no leftover flick keeps scrolling.
        /// </summary>
        public void resetScroll() {
            mapScroll = Vector2.Zero;
            mapScrollSpeed = Vector2.Zero;
        }

        /// <summary>
        /// Reads the totals stored under the current save slot's keys, with 0 as the default. The
        /// event argument is ignored.
        /// </summary>
        void updateJewels(object level) {
            MonsterUpAdventures.totalDiamonds = gameSettings.GetValueOrDefault<int>("game" + MonsterUpAdventures.currentSavedGame + "totalDiamonds", 0, Game.Activity);
            MonsterUpAdventures.totalRubins = gameSettings.GetValueOrDefault<int>("game" + MonsterUpAdventures.currentSavedGame + "totalRubins", 0, Game.Activity);
        }

        /// <summary>
        /// Drains any queued gestures so a stale tap cannot select a stage. It then enables only
        /// the three gesture types that update handles.
        /// </summary>
        public void resetGestures(object level) {
            while (TouchPanel.IsGestureAvailable) {
                TouchPanel.ReadGesture();
            }
            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.FreeDrag | GestureType.Flick;
        }

        /// <summary>
        /// The shop at index 0 is always unlocked, and every stage is locked. The list must be
        /// non-empty. This runs before unlockSavedLevels on each entry, so progress is rebuilt from
        /// the saved count.
        /// </summary>
        void lockAllLevels(object level) {
            levels[0].unlockLevel();
            for (int i = 1; i < levels.Count; i++) {
                levels[i].lockLevel();
            }
        }

        /// <summary>
        /// Matches by name and sets the selection and waypoint together, so the hero eases straight
        /// to that icon rather than stepping through the chain. With no match nothing changes. With
        /// duplicate names the last match wins.
        /// </summary>
        public void goToLevel(string newLevelName) {
            for (int i = 0; i < levels.Count; i++) {
                if (levels[i].levelName == newLevelName) {
                    currentLevelIcon = levels[i];
                    this.waypointLevelIcon = currentLevelIcon;
                }
            }
        }

        /// <summary>
        /// Advances only when a next icon exists and is unlocked. The waypoint is left alone, so
        /// the hero walks to it along the chain.
        /// </summary>
        public void goToNextLevel() {
            if (currentLevelIcon != null && currentLevelIcon.getNext() != null && !currentLevelIcon.getNext().isLocked()) {
                currentLevelIcon = currentLevelIcon.getNext();
            }
            (mapUI.getControl("shop") as UIbutton).enable(currentLevelIcon == levels[0]);
            (mapUI.getControl("start") as UIbutton).enable(currentLevelIcon != levels[0]);
        }

        /// <summary>
        /// Unlocks stages 1..levelsNumber after capping the count: 20 under a debugger, at most 3
        /// in trial mode, and never more than Count - 1. A saved value of 5, for example, unlocks
        /// indices 1 to 5.
        /// </summary>
        public void unlockLevels(int levelsNumber) {
            if (System.Diagnostics.Debugger.IsAttached) levelsNumber = 20;

            if (levels == null) return;
            if (MonsterUpAdventures.isTrial && levelsNumber>3) levelsNumber=3;
            if (levelsNumber > levels.Count - 1) levelsNumber = levels.Count - 1;

            if (levels.Count >= levelsNumber) {
                for (int i = 1; i < levelsNumber+1; i++) {
                    levels[i].unlockLevel();
                }
            }
            // With no selection the shop is chosen. Otherwise the selection walks back along
            // getPrevious until it reaches an unlocked icon, which ends at the shop at worst
            // because lockAllLevels keeps it unlocked.
            if (currentLevelIcon == null) {
                currentLevelIcon = levels[0];
            } else {
                while (currentLevelIcon.isLocked()) currentLevelIcon = currentLevelIcon.getPrevious();
            }
            // The hint hand appears when only the first stage is open (level 2 still locked) and
            // the player is not already on it.
            if (levels.Count > 1 && levels[2].isLocked() && levels[1]!=currentLevelIcon) {
                showHand = true;
                handAlpha = 1;
            }
            // Rebuilds the minions so that newly unlocked stages get theirs.
            updateMiniMinions();
        }

        /// <summary>
        /// A fresh save has no stored value, so its default of 1 leaves only the first stage open.
        /// </summary>
        public void unlockSavedLevels(object sender) {
            unlockLevels(gameSettings.GetValueOrDefault<int>("game" + MonsterUpAdventures.currentSavedGame + "LevelsUnlocked", 1, Game.Activity));
        }
            /// <summary>
            /// Always rebuilds the UI and hero. With initAll it also rebuilds the level icons,
            /// their names and the leave handler.
            /// </summary>
            public void init(bool initAll) {


            mapUI = new UI();
            if (initAll) {
                levels.Clear();
                // The third argument is the icon's ID and equals its list index. The walk, the
                // minion lookup and the level number passed to the game all rely on this.
                // Positions are in map coordinates, and an X above 480 lies on the right half.
                levels.Add(new levelIcon(new Vector2(70, 470), false, 0, ref rand));
                levels.Add(new levelIcon(new Vector2(140 , 500), false, 1, ref rand));
                levels.Add(new levelIcon(new Vector2(140 , 400), true, 2, ref rand));
                levels.Add(new levelIcon(new Vector2(130 , 300), true, 3, ref rand));
                levels.Add(new levelIcon(new Vector2(120 , 200), true, 4, ref rand));
                levels.Add(new levelIcon(new Vector2(200 , 150), true, 5, ref rand));
                levels.Add(new levelIcon(new Vector2(250 , 200), true, 6, ref rand));
                levels.Add(new levelIcon(new Vector2(300 , 300), true, 7, ref rand));
                levels.Add(new levelIcon(new Vector2(335 , 400), true, 8, ref rand));
                levels.Add(new levelIcon(new Vector2(350 , 500), true, 9, ref rand));

                levels.Add(new levelIcon(new Vector2(400 , 550), true, 10, ref rand));
                levels.Add(new levelIcon(new Vector2(500 , 520), true, 11, ref rand));
                levels.Add(new levelIcon(new Vector2(520 , 320), true, 12, ref rand));
                levels.Add(new levelIcon(new Vector2(580 , 200), true, 13, ref rand));
                levels.Add(new levelIcon(new Vector2(650 , 140), true, 14, ref rand));
                levels.Add(new levelIcon(new Vector2(750 , 200), true, 15, ref rand));
                levels.Add(new levelIcon(new Vector2(740 , 300), true, 16, ref rand));
                levels.Add(new levelIcon(new Vector2(850 , 400), true, 17, ref rand));
                levels.Add(new levelIcon(new Vector2(870 , 610), true, 18, ref rand));

                levels.Add(new levelIcon(new Vector2(700 , 500), true, 19, ref rand));

                levels.Add(new levelIcon(new Vector2(650 , 350), true, 20, ref rand));

                // Index 0, the shop, is told apart by ID 0 when drawing and when choosing the next
                // screen.
                levels[0].levelName = "Shop";
                levels[1].levelName = "Joy Cape";
                levels[2].levelName = "Candy Hills";
                levels[3].levelName = "Sandwich Meadow";
                levels[4].levelName = "Chocolate Volcano";
                levels[5].levelName = "Yoghurt Peaks";
                levels[6].levelName = "Love Forest";
                levels[7].levelName = "Sugar Valley";
                levels[8].levelName = "Lollipop Forest";
                levels[9].levelName = "Chocolate Plains";

                levels[10].levelName = "Fun Tunnel";
                levels[11].levelName = "Stress Tunnel";
                levels[12].levelName = "Sadness Pass";
                levels[13].levelName = "Hate Forest";
                levels[14].levelName = "Bitter Chocolate Volcano";
                levels[15].levelName = "Sour Peaks";
                levels[16].levelName = "Dark Chocolate River";
                levels[17].levelName = "Garbage Meadow";
                levels[18].levelName = "The Lighthouse";

                levels[19].levelName = "The Ruins";
                levels[20].levelName = "Skotos Lair";

                // Removed before it is added so the leave handler stays subscribed only once.
                Leave -= new LeaveScreen(this.leaveMap);
                Leave += new LeaveScreen(this.leaveMap);
            }

            // This is null on the first init because currentLevelIcon is not chosen until
            // unlockSavedLevels. update fills it in later.
            waypointLevelIcon = currentLevelIcon;
            // Must run before the next line, because it sets currentLevelIcon when that is null
            // and the hero position is read from it.
            unlockSavedLevels(this);

            heroMapPosition = currentLevelIcon.getPosition();
            // The hero loops the frames of its "move" animation back and forth in ping-pong mode.
            heroMap = new Sprite(heroMapSprite, heroMapPosition, 20, 5, 4, 0.9f);
            SpriteAnimation heroMoveAnimation = new SpriteAnimation("move", 0, 5, 50);
            heroMoveAnimation.setAnimationType(SpriteAnimation.animationType.pingPong);
            heroMap.addAnimation(heroMoveAnimation);
            heroMap.setCurrentAnimation("move");
            Texture2D buttonTexture = content.Load<Texture2D>("buttons/start");
            // Start and shop sit at the same spot and both call goToGame. Only one is enabled at a
            // time, depending on whether the shop icon is selected, and jumpToLevelOrShop picks
            // the destination from the selected icon's ID, not from the button pressed.
            mapUI.addControl("start", new UIbutton(new Vector2(50, 680), buttonTexture, buttonTexture, Color.White, 1, 1));
            mapUI.getControl("start").Clicked += new UI.control.ClickedEventHandler(goToGame);
            (mapUI.getControl("start") as UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
            (mapUI.getControl("start") as UIbutton).setSpringPowers(0, 0);
            (mapUI.getControl("start") as UIbutton).enable(false);

            buttonTexture = content.Load<Texture2D>("buttons/shop");
            mapUI.addControl("shop", new UIbutton(new Vector2(50, 680), buttonTexture, buttonTexture, Color.White, 1, 1));
            mapUI.getControl("shop").Clicked += new UI.control.ClickedEventHandler(goToGame);
            (mapUI.getControl("shop") as UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
            (mapUI.getControl("shop") as UIbutton).setSpringPowers(0, 0);
            
            (mapUI.getControl("shop") as UIbutton).enable(true);

            (mapUI.getControl("shop") as UIbutton).enable(currentLevelIcon == levels[0]);
            (mapUI.getControl("start") as UIbutton).enable(currentLevelIcon != levels[0]);


            // Links each icon to its neighbours in list order, so next and previous follow
            // ascending IDs. The hero's walk, the drawn paths and the locked-icon check all depend
            // on these links.
            initLevelChain();
            (mapUI.getControl("start") as UIbutton).setPushEffect(0);
            (mapUI.getControl("shop") as UIbutton).setPushEffect(0);
            resetGestures(this);
            updateJewels(this);
            base.init();
        }

        /// <summary>
        /// Clears the three parallel lists and adds one animated minion for each index in
        /// levelsMinions whose level is unlocked. A minion starts at its icon's screen X with its
        /// center 20 px to the right and zero speed.
        /// </summary>
        void updateMiniMinions() {
            miniMinions.Clear();
            miniMinionsCenter.Clear();
            miniMinionsSpeed.Clear();
            foreach(int i in MonsterUpAdventures.levelsMinions) {
                if (!levels[i].isLocked()) {
                    Sprite minion = new Sprite(content.Load<Texture2D>("minions/minion" + i), levels[i].getPosition() + mapScroll, 8, 5, 4, 0.9f);
                    SpriteAnimation miniAnimation = new SpriteAnimation("move", 0, 9, 20);
                    miniAnimation.setAnimationType(SpriteAnimation.animationType.pingPong);
                    minion.addAnimation(miniAnimation);
                    minion.setCurrentAnimation("move");
                    minion.setScale(0.3f);
                    miniMinions.Add(minion);
                    // The 20 px offset drives an undamped spring. On the first update the speed
                    // becomes 20 / 50 = 0.4, and the minion then swings between its start X and 40
                    // px to the right.
                    miniMinionsCenter.Add(levels[i].getPosition().X + mapScroll.X+20);
                    miniMinionsSpeed.Add(0);
                }
            }
        }

        /// <summary>
        /// Turns off loading and sets lastRender, so this screen draws only the loading background
        /// until it is left.
        /// </summary>
        public void jumpToLevelOrShop() {
            loading = false;
            lastRender = true;
            this.currentManager.setScreenEffect(screenManager.transition.fade);
            // An ID above 0 is a stage. The new game screen is switched to and then given its
            // mode, level, hero and name, with loadSpecifics called after the first three are set.
            if (currentLevelIcon.getID() > 0) { //go to level
                currentManager.addScreen(new mainGameScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
                this.currentManager.switchToScreen("gameScreen", true);
                (currentManager.getScreen("gameScreen") as mainGameScreen).setMultiplayer(false);
                (currentManager.getScreen("gameScreen") as mainGameScreen).setLevel(currentLevelIcon.getID());
                (currentManager.getScreen("gameScreen") as mainGameScreen).setHeroID(currentHeroID);
                (currentManager.getScreen("gameScreen") as mainGameScreen).loadSpecifics();
                (currentManager.getScreen("gameScreen") as mainGameScreen).levelName = this.currentLevelIcon.levelName;

                // The song is restarted only when music is enabled, using the stored volume with
                // 0.5 as the default.
                if (MonsterUpAdventures.music) {
                    Engine.General.stopPlayingSong();
                    Engine.General.startPlayingSong(MonsterUpAdventures.inGameMusic);
                    Engine.General.setVolume(gameSettings.GetValueOrDefault<float>("volume", 0.5f, Game.Activity));
                }
            } else { //go to shop
                // For the shop, gestures are turned off and the shop screen is given the hero ID
                // and told to refresh its locks.
                TouchPanel.EnabledGestures = GestureType.None;
                currentManager.addScreen(new shopScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
                this.currentManager.switchToScreen("shop", false);
                (currentManager.getCurrentScreen() as shopScreen).currentHeroID = this.currentHeroID;
                (currentManager.getCurrentScreen() as shopScreen).setHeroId(this.currentHeroID);
                (currentManager.getCurrentScreen() as shopScreen).updateLocks();
            }
        }

        /// <summary>
        /// Starts the crumble. Old tiles are disposed and the list is cleared, so drawSingleFrame
        /// sees a count of 0 and slices a fresh snapshot on the next frame. Both arguments are
        /// ignored.
        /// </summary>
        void goToGame(object sender, TouchEventArgs e) {
            loading = true;
            loadingTimer = 0;
            renderedMapPieces.ForEach(piece => piece.Dispose());
            renderedMapPieces.Clear();
        }

        /// <summary>
        /// Gives each icon its neighbours. The first icon gets no previous and the last gets no
        /// next.
        /// </summary>
        void initLevelChain() {
            for (int i = 0; i < levels.Count; i++) {
                if (i > 0) {
                    levels[i].setPrevious(levels[i - 1]);
                }
                if (i < levels.Count-1) {
                    levels[i].setNext(levels[i + 1]);
                }
            }
        }

        /// <summary>
        /// Clears both flags so the map draws and updates normally when the screen is shown again.
        /// </summary>
        void leaveMap(object sender) {
            lastRender = false;
            loading = false;
        }

        /// <summary>
        /// deltaTime is measured in units of 30 ms. For example, 60 ms since the last frame gives
        /// 2, and the first frame gives 0.
        /// </summary>
        void drawSingleFrame(GameTime gameTime) {
            float deltaTime = 0;
            if (previousGameTime == 0) previousGameTime = gameTime.TotalGameTime.TotalMilliseconds;
            deltaTime = (float)(gameTime.TotalGameTime.TotalMilliseconds - previousGameTime) / 30;
            previousGameTime = gameTime.TotalGameTime.TotalMilliseconds;

            // After the switch has been triggered, only the loading background is drawn.
            if (lastRender) {
               this.currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                this.currentManager.getSpriteBatch().Draw(loadingBack, Vector2.Zero, Color.White);
               this.currentManager.getSpriteBatch().End();
                return;
            }

            // While loading, the map is drawn offscreen into renderedMap and shown only as tiles.
            if (loading) {
                MonsterUpAdventures.graphics.GraphicsDevice.SetRenderTarget(renderedMap);
            }

            this.currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
            

            // A locked level 11 selects the locked artwork for the right half in both texture
            // sets.
            if (!alt) {
                this.currentManager.getSpriteBatch().Draw(mapLeft, Vector2.Zero + mapScroll, Color.White);
                if (levels[11].isLocked()) {
                    this.currentManager.getSpriteBatch().Draw(mapRightLocked, new Vector2(480, 0) + mapScroll, Color.White);
                } else {
                    this.currentManager.getSpriteBatch().Draw(mapRight, new Vector2(480, 0) + mapScroll, Color.White);
                }
            } else {
                this.currentManager.getSpriteBatch().Draw(mapLeft2, Vector2.Zero + mapScroll, Color.White);
                if (levels[11].isLocked()) {
                    this.currentManager.getSpriteBatch().Draw(mapRightLocked2, new Vector2(480, 0) + mapScroll, Color.White);
                } else {
                    this.currentManager.getSpriteBatch().Draw(mapRight2, new Vector2(480, 0) + mapScroll, Color.White);
                }
            }
            // For each unlocked icon with a predecessor, a segment is drawn from its center to the
            // predecessor's center, using half the locked-icon size as the center offset. The line
            // is rendered and cleared once per icon.
            MonsterUpAdventures.line2.ClearVectors();
            foreach (levelIcon i in levels) {
                if (i.getPrevious() != null && !i.isLocked()) {
                    MonsterUpAdventures.line2.AddVector(i.getRealPosition() + new Vector2(levelLocked.Width, levelLocked.Height) / 2 + mapScroll);
                    MonsterUpAdventures.line2.AddVector(i.getPrevious().getRealPosition() + new Vector2(levelLocked.Width, levelLocked.Height) / 2 + mapScroll);
                }
                MonsterUpAdventures.line2.Render(this.currentManager.getSpriteBatch(), 1f);
                MonsterUpAdventures.line2.ClearVectors();
            }
            // A locked icon is drawn only when its predecessor is unlocked, so just the next
            // locked stage shows. This relies on the shop staying unlocked, since it has no
            // predecessor.
            foreach (levelIcon i in levels) {
                if (i.getLocked()) {
                    if (!i.getPrevious().isLocked()) {
                        this.currentManager.getSpriteBatch().Draw(levelLocked, i.getPosition() + mapScroll, Color.White);
                    }
                } else if (i.getID() == 0) {
                    this.currentManager.getSpriteBatch().Draw(shopIcon, i.getPosition() + mapScroll, Color.White);
                } else
                    this.currentManager.getSpriteBatch().Draw(levelUnlocked, i.getPosition() + mapScroll, Color.White);

            }

            foreach (Sprite minion in miniMinions) {
                minion.drawScaled(ref MonsterUpAdventures.spriteBatch);
            }

            // The hand sits below level 1 and bobs by handYoffset.
            if (levels.Count > 0) {
                if (showHand || handAlpha>0) {
                    if (!showHand) handAlpha-=0.05f;
                    this.currentManager.getSpriteBatch().Draw(handIcon, levels[1].getPosition() + mapScroll + new Vector2(-10, handYoffset+60),Color.White*handAlpha);
                }
            }
            heroMap.draw(ref MonsterUpAdventures.spriteBatch, Vector2.One*0.5f);

            // In trial mode the buttons move up to y 620 and the jewel counters move up by 80. A
            // position is written only when it differs, so a change in trial state takes effect on
            // the next frame.
            float y = 0;
            if (MonsterUpAdventures.isTrial) {
                y = -80;
                if ((mapUI.getControl("start") as UIbutton).getPosition().Y != 620) {
                    (mapUI.getControl("start") as UIbutton).setPosition(new Vector2(50, 620));
                    (mapUI.getControl("start") as UIbutton).setStartPosition(new Vector2(50, 620));
                }
                if ((mapUI.getControl("shop") as UIbutton).getPosition().Y != 620) {
                    (mapUI.getControl("shop") as UIbutton).setPosition(new Vector2(50, 620));
                    (mapUI.getControl("shop") as UIbutton).setStartPosition(new Vector2(50, 620));
                }
            } else {
                if ((mapUI.getControl("start") as UIbutton).getPosition().Y != 680) {
                    (mapUI.getControl("start") as UIbutton).setPosition(new Vector2(50, 680));
                    (mapUI.getControl("start") as UIbutton).setStartPosition(new Vector2(50, 680));
                }
                if ((mapUI.getControl("shop") as UIbutton).getPosition().Y != 680) {
                    (mapUI.getControl("shop") as UIbutton).setPosition(new Vector2(50, 680));
                    (mapUI.getControl("shop") as UIbutton).setStartPosition(new Vector2(50, 680));
                }
            }

            // Draws only the leftmost eighth of each jewel texture, followed by the totals read in
            // updateJewels.
            this.currentManager.getSpriteBatch().Draw(diamond, new Vector2(300, 695 + y), new Rectangle(0,0,(int)(diamond.Width/8f),diamond.Height), Color.White);
            this.currentManager.getSpriteBatch().Draw(rubin, new Vector2(300, 745 + y), new Rectangle(0, 0, (int)(rubin.Width / 8f), rubin.Height), Color.White);

            this.currentManager.getSpriteBatch().DrawString(mapFont, MonsterUpAdventures.totalDiamonds.ToString(), new Vector2(359, 700 + y), Color.White);
            this.currentManager.getSpriteBatch().DrawString(mapFont, MonsterUpAdventures.totalRubins.ToString(), new Vector2(359, 750 + y), Color.White);
            
            // When the hero is off-screen to the right or left, an arrow is drawn at that edge,
            // flipped on the left, at the hero's map Y.
            if(heroMap.getPosition().X>MonsterUpAdventures.screenSizeX){
                this.currentManager.getSpriteBatch().Draw(arrowIcon, new Vector2(370, heroMapPosition.Y-arrowIcon.Height/3f), Color.White * 0.9f);
            } else if (heroMap.getPosition().X < 0){
                this.currentManager.getSpriteBatch().Draw(arrowIcon,new Vector2(10,  heroMapPosition.Y-arrowIcon.Height/3f), null, Color.White * 0.9f,0,Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 1);
            }

            // Clouds are drawn after the icons and hero, so they cover them. The stage title is
            // drawn last.
            foreach (Sprite cloud in clouds) {
                cloud.draw(ref MonsterUpAdventures.spriteBatch);
            }

            // Centers the selected stage's name on x 239.
            float titleLength = mapFont.MeasureString(currentLevelIcon.levelName).X/2;
            this.currentManager.getSpriteBatch().DrawString(mapFont, currentLevelIcon.levelName, new Vector2(239-titleLength, 34), Color.White);
            this.currentManager.getSpriteBatch().End();

            // Back on the screen buffer. The first loading frame cuts renderedMap into 8 columns
            // by 10 rows of 60x80 tiles in column-major order, so the tile at column i and row j
            // is at index i * 10 + j. No transform is used, because the capture already has it.
            if (loading) {
                MonsterUpAdventures.graphics.GraphicsDevice.SetRenderTarget(null);
                if (renderedMapPieces.Count == 0) {
                    for (int i = 0; i < 8; i++) {
                        for (int j = 0; j < 10; j++) {
                            RenderTarget2D piece = new RenderTarget2D(MonsterUpAdventures.graphics.GraphicsDevice, 60, 80);

                            MonsterUpAdventures.graphics.GraphicsDevice.SetRenderTarget(piece);
                            this.currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
                            this.currentManager.getSpriteBatch().Draw(renderedMap, Vector2.Zero, new Rectangle(i * 60, j * 80, 60, 80), Color.White);
                            this.currentManager.getSpriteBatch().End();
                            MonsterUpAdventures.graphics.GraphicsDevice.SetRenderTarget(null);
                            renderedMapPieces.Add(piece);
                        }
                    }
                }
                
                // Setting a render target resets the viewport in XNA, so the game viewport is
                // restored before the tiles are drawn.
                MonsterUpAdventures.graphics.GraphicsDevice.Viewport = MonsterUpAdventures.gameViewport;
                this.currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                
                if (loading) {
                    loadingTimer += deltaTime * 0.035f;
                    currentManager.getSpriteBatch().Draw(loadingBack, Vector2.Zero, Color.White);
                    int counter = 0;
                    for (int i = 0; i < 8; i++) {
                        for (int j = 0; j < 10; j++) {
                            // Tiles further right and lower shrink faster. Tile (0,0) uses the
                            // plain timer, while tile (7,9) uses 4.2 times the timer and is gone
                            // when loadingTimer reaches about 0.24. Each tile crops to (1 - t) of
                            // its size and shifts by half the lost size, so it shrinks toward its
                            // own center.
                            float animationTimer = loadingTimer*((float)(i + j) / 5 + 1);
                            if (animationTimer > 1) animationTimer = 1;
                            currentManager.getSpriteBatch().Draw(renderedMapPieces[counter], new Vector2(i * 60 + animationTimer * 30f, j * 80 + animationTimer * 40f), new Rectangle(0,0,(int)(60*(1-animationTimer)), (int)(80 * (1 - animationTimer))), Color.White);
                            counter++;
                        }
                    }
                }
                this.currentManager.getSpriteBatch().End();
            }
        }

        /// <summary>
        /// The UI and base drawing run only on the normal map. The switch happens once the crumble
        /// timer advanced in drawSingleFrame passes 1.
        /// </summary>
        public override void draw(GameTime gameTime) {
            drawSingleFrame(gameTime);

            if (!loading && !lastRender) {
                mapUI.draw(this.currentManager.getSpriteBatch(), MonsterUpAdventures.globalTransformation);
                base.draw(gameTime);
            }
            if (loading) {
                if (loadingTimer > 1) {
                    jumpToLevelOrShop();
                    
                }
            }
        }

        /// <summary>
        /// All map logic and input are frozen during the crumble.
        /// </summary>
        public override void update(GameTime gameTime) {

            if (loading) return;

            // A cosine with a period of about 1.26 seconds moves the hint hand by up to 15 px.
            handYoffset = (float)(15*Math.Cos(gameTime.TotalGameTime.TotalMilliseconds / 200));

            altCounter++;
            if (altCounter > 50) {
                altCounter = 0;
                alt = !alt;
            }

            mapUI.update();
            foreach (levelIcon i in levels) {
                i.update();
            }

            // Recorded before any gesture so that clouds and minions can follow this frame's net
            // scroll change.
            float oldScrollX = mapScroll.X;
            // Covers the first init, where the waypoint was set before any selection existed.
            if (waypointLevelIcon == null) waypointLevelIcon = currentLevelIcon;
            while (TouchPanel.IsGestureAvailable) {
                GestureSample gesture = TouchPanel.ReadGesture();
                switch (gesture.GestureType) {
                    case GestureType.Tap:
                        levelIcon nearestIcon = null;
                        float nearestPosition = float.MaxValue;
                        foreach (levelIcon i in levels) {
                            if (!i.getLocked()) {
                                // Each unlocked icon's map position plus scroll is converted to
                                // screen pixels using the transform's scale and the viewport
                                // offset, then compared with the touch position. The nearest icon
                                // within screenSizeY / 5 wins. For example, a screen height of 800
                                // gives a 160 px radius.
                                float distance = (new Vector2((i.getPosition() + mapScroll).X * MonsterUpAdventures.globalTransformation.M11 + MonsterUpAdventures.gameViewport.X, (i.getPosition() + mapScroll).Y * MonsterUpAdventures.globalTransformation.M22 + MonsterUpAdventures.gameViewport.Y) - (gesture.Position - new Vector2(MonsterUpAdventures.gameViewport.X / 2f, MonsterUpAdventures.gameViewport.Y / 2f))).Length();
                                if (distance < MonsterUpAdventures.screenSizeY / 5f && distance < nearestPosition) {
                                    nearestPosition = distance;
                                    nearestIcon = i;
                                }
                            }
                        }
                        // The waypoint resets to the previously selected icon, so the hero walks
                        // from there to the new stage along the chain.
                        if (nearestIcon != null) {
                            waypointLevelIcon = currentLevelIcon;
                            this.currentLevelIcon = nearestIcon;
                            this.currentLevelIcon.jump();
                            
                            showHand = false;
                            (mapUI.getControl("shop") as UIbutton).enable(nearestIcon==levels[0]);
                            (mapUI.getControl("start") as UIbutton).enable(nearestIcon!=levels[0]);
                        }
                        break;
                    // Dragging moves the map directly by the horizontal delta. Vertical movement
                    // is ignored.
                    case GestureType.FreeDrag:
                        this.mapScroll.X += gesture.Delta.X;
                        break;
                    case GestureType.Flick:
                        // A flick sets a scroll speed, and the speed decays by dividing by 1.05
                        // every frame.
                        this.mapScrollSpeed.X = gesture.Delta.X / 30;
                        break;
                }
            }
            // Applies the flick speed and then clamps. At the clamp the speed still decays but has
            // no further visible effect.
            this.mapScroll.X += this.mapScrollSpeed.X;
            mapScroll.X = MathHelper.Clamp(mapScroll.X, -480, 0);
            oldScrollX = MathHelper.Clamp(oldScrollX, -480, 0);
            // The clouds move by the scroll delta times (1 + cloudsSpeed). For example, a 10 px
            // drag to the right moves a cloud between 10 and 20 px while the map moves 10 px.
            for (int i = 0; i < clouds.Count; i++) {
                if (oldScrollX != mapScroll.X) {
                    float movementRadius = 0;
                    float movementSpeed = 0;
                    movementRadius = (oldScrollX - mapScroll.X) * 2;
                    movementSpeed = cloudsSpeed[i];
                    clouds[i].move(-new Vector2((movementRadius / 2 + movementRadius / 2 * movementSpeed), 0));
                }
            }

            // Minions and their spring centers shift by the same delta as the map, so they stay
            // anchored to their icons.
            for (int i = 0; i < miniMinions.Count; i++) {
                this.miniMinionsCenter[i]-=(oldScrollX-mapScroll.X);
                miniMinions[i].move(-new Vector2(oldScrollX - mapScroll.X, 0));
            }

            int counter = 0;
            foreach (Sprite minion in miniMinions) {
                // The scroll terms cancel, so the speed gains (center - X) / 50 each update. With
                // no damping, the minion oscillates around its center.
                this.miniMinionsSpeed[counter] += (this.miniMinionsCenter[counter] - mapScroll.X - (minion.getPosition().X - mapScroll.X)) / 50f;
                minion.move(new Vector2(this.miniMinionsSpeed[counter], 0));
                minion.update(gameTime);
                counter++;
            }

            
            heroMap.update(gameTime);
            // The decay halves a flick's speed in about 14 updates, since 1.05^14 is about 1.98.
            this.mapScrollSpeed.X /= 1.05f;
            if (waypointLevelIcon != null) {
                // Each update the hero covers a tenth of the remaining distance. From 100 px away
                // it gets within 10 px after 22 updates, and the waypoint then steps one link
                // toward the selected ID.
                if ((heroMapPosition - waypointLevelIcon.getRealPosition()).Length() > 10) {
                    heroMapPosition -= (heroMapPosition - waypointLevelIcon.getRealPosition()) / 10;
                } else {
                    if (currentLevelIcon.getID() != waypointLevelIcon.getID()) {
                        if (currentLevelIcon.getID() > waypointLevelIcon.getID()) {
                            waypointLevelIcon = waypointLevelIcon.getNext();
                        } else {
                            waypointLevelIcon = waypointLevelIcon.getPrevious();
                        }
                    }
                }
            }

            // Converts the hero's map position to screen space, adding the same fixed (10, 30)
            // offset every frame.
            heroMap.setPosition(heroMapPosition + mapScroll + new Vector2(10, 30));
                            
            base.update(gameTime);
        }
    }
}
