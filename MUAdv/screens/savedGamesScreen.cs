/*
 * Runs the saved-game chooser: a carousel of three cards, where card index k stands for save slot
 * k+1 and every stored value for a slot uses keys prefixed "game" plus that number. Entering the
 * screen or moving the carousel reloads the slot's hero and totals for the info panel. The delete
 * button wipes the slot's keys after a confirmation dialog. Select only starts a transition: draw
 * captures the menu, cuts it into shrinking tiles and, once loadingTimer passes 1, calls
 * jumpToMapScreen. That method creates default settings for an empty slot and opens the map
 * screen.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using UserInterface;
using Engine;
using static UserInterface.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Xamarin.Controls;


namespace MUAdv.screens
{
    class savedGamesScreen : Engine.screen
    {
        private Texture2D background;
        private Texture2D monsterInfo;
        private Texture2D resumeGameCard;
        private Texture2D newGameCard;
        private Texture2D cardSelector;
        private List<Texture2D> monsterCards = new List<Texture2D>();

        private SpriteFont sf;
        /// <summary>
        /// -1 means the selected slot has no stored hero; draw and the delete button both require a
        /// value above 0.
        /// </summary>
        private int gameHeroId = -1;
        /// <summary>
        /// These totals are refreshed only when the selected slot has a hero, so they can still
        /// hold an earlier slot's values; every reader checks gameHeroId first.
        /// </summary>
        private int totalGameDiamonds = -1;
        private int totalGameRubins = -1;
        private int totalGameLevels = -1;

        private Texture2D loadingBack;
        /// <summary>
        /// Set by goToMap; while true, draw renders the menu off-screen and plays the tile
        /// transition instead of drawing the UI.
        /// </summary>
        private bool loading = false;
        /// <summary>
        /// Set once the map screen has been started; from then on, draw paints only the loading
        /// background.
        /// </summary>
        private bool lastRender = false;
        /// <summary>
        /// Full-screen target that receives the menu frame during loading, so it can be cut into
        /// tiles.
        /// </summary>
        private RenderTarget2D renderedMap;
        /// <summary>
        /// Holds the 80 tiles of 60x80 pixels cut from renderedMap; an empty list tells draw to
        /// rebuild them.
        /// </summary>
        private List<RenderTarget2D> renderedMapPieces = new List<RenderTarget2D>();
        /// <summary>
        /// Grows from 0 by frame time during loading; each tile vanishes when its scaled value
        /// reaches 1, and the hand-off happens above 1.
        /// </summary>
        private float loadingTimer;

        private UI chooseGameUI;

        /// <summary>
        /// Total milliseconds at the previous draw; 0 means unset, so the first frame gets a step
        /// of 0.
        /// </summary>
        private double previousGameTime;

        public savedGamesScreen(ref SpriteBatch sb, ContentManager cm)
            : base(cm)
        {
            screenName = "savedGames";
        }

        public override void initRendertargets()
        {
            // Recreating the targets through init also empties the tile list, so stale tiles are
            // never drawn after the device's targets are rebuilt.
            this.init();
            base.initRendertargets();
        }

        private void init()
        {
            // Old targets are disposed before new ones replace them, so each rebuild releases the
            // earlier GPU resources.
            this.renderedMap?.Dispose();
            this.renderedMapPieces.ForEach(piece => piece.Dispose());
            this.renderedMap = new RenderTarget2D(MonsterUpAdventures.graphics.GraphicsDevice, MonsterUpAdventures.screenSizeX, MonsterUpAdventures.screenSizeY);
            this.renderedMapPieces = new List<RenderTarget2D>();
        }

        public override void load()
        {
            // Makes the ad view visible on this menu; goToMap hides it again when a game is
            // chosen.
            MonsterUpAdventuresActivity.adView.Visibility = ViewStates.Visible;
            this.init();

            this.background = content.Load<Texture2D>("backgrounds/menu");
            this.newGameCard = content.Load<Texture2D>("cards/newgame");
            this.resumeGameCard = content.Load<Texture2D>("cards/resumegame");
            this.cardSelector = content.Load<Texture2D>("cards/selector");
            this.monsterCards.Add(content.Load<Texture2D>("cards/card1"));
            this.monsterCards.Add(content.Load<Texture2D>("cards/card2"));
            this.monsterCards.Add(content.Load<Texture2D>("cards/card3"));
            this.monsterCards.Add(content.Load<Texture2D>("cards/card4"));
            this.monsterCards.Add(content.Load<Texture2D>("cards/card5"));
            this.monsterCards.Add(content.Load<Texture2D>("cards/card6"));
            this.monsterCards.Add(content.Load<Texture2D>("cards/card7"));
            this.monsterCards.Add(content.Load<Texture2D>("cards/card8"));
            this.monsterInfo = content.Load<Texture2D>("backgrounds/monsterinfo");
            this.loadingBack = content.Load<Texture2D>("backgrounds/loading");

            this.sf = content.Load<SpriteFont>("fonts/new_small");

            this.chooseGameUI = new UI();

            Texture2D buttonTexture = this.content.Load<Texture2D>("buttons/select");
            this.chooseGameUI.addControl("select", new UIbutton(new Vector2(175, 500), new Vector2(240 - buttonTexture.Width / 2f, - buttonTexture.Height), buttonTexture, buttonTexture, Color.White, 1.0f, Vector2.One));
            (this.chooseGameUI.getControl("select") as UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);

            buttonTexture = this.content.Load<Texture2D>("buttons/delete");
            this.chooseGameUI.addControl("delete", new UIbutton(new Vector2(360, 54), buttonTexture, buttonTexture, Color.White, 1.0f, Vector2.One));
            (this.chooseGameUI.getControl("delete") as UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
            // Enter handlers refresh the cards, the slot stats and the control positions each time
            // the screen is shown again; initCards itself calls gameChanged, so the stats are read
            // twice per entry.
            this.chooseGameUI.getControl("delete").Clicked += this.deleteGame;
            this.Enter += this.gameChanged;
            (this.chooseGameUI.getControl("select") as UIbutton).setPushEffect(0f);
            (this.chooseGameUI.getControl("delete") as UIbutton).setPushEffect(0f);

            this.Enter += this.initCards;
            this.Enter += this.resetButtonPositions;

            // The carousel must exist before the direct initCards and gameChanged calls below,
            // because both fetch it by name.
            this.chooseGameUI.addControl("selectGame", new UICarousel(new Vector2(90, 228), this.cardSelector, Color.White, 1.0f, 1.0f, 80));

            this.initCards(this);
            this.gameChanged(this);

            (this.chooseGameUI.getControl("selectGame") as UICarousel).onCardChanged += this.gameChanged;
            this.chooseGameUI.getControl("select").Clicked += this.goToMap;
            this.loaded = true;
        }

        private void resetButtonPositions(object sender)
        {
            this.chooseGameUI.resetControlPositions();
        }

        private void gameChanged(object sender)
        {
            // The carousel index is 0-based and slots are 1-based: index 1 reads "game2monster".
            int selectedGame = (this.chooseGameUI.getControl("selectGame") as UICarousel).getSelectedCardIndex() + 1;

            this.gameHeroId = gameSettings.GetValueOrDefault<int>("game" + selectedGame + "monster", -1, Game.Activity);

            // Totals are read only for a slot with a hero; otherwise the fields keep their
            // previous values.
            if (this.gameHeroId > 0)
            {
                this.totalGameLevels = gameSettings.GetValueOrDefault<int>("game" + selectedGame + "LevelsUnlocked", -1, Game.Activity);
                this.totalGameDiamonds = gameSettings.GetValueOrDefault<int>("game" + selectedGame + "totalDiamonds", -1, Game.Activity);
                this.totalGameRubins = gameSettings.GetValueOrDefault<int>("game" + selectedGame + "totalRubins", -1, Game.Activity);
                // Caps the displayed level count at 20, so a stored 23 is shown as 20.
                if (this.totalGameLevels > 20)
                {
                    this.totalGameLevels = 20;
                }
            }

            (this.chooseGameUI.getControl("delete") as UIbutton).setVisible(this.gameHeroId > 0 && this.totalGameLevels > 0);
        }

        /// <summary>
        /// Rebuilds the three cards from storage: a slot that has a LevelsUnlocked key gets the
        /// resume card, any other slot gets the new-game card.
        /// </summary>
        private void initCards(object sender)
        {
            (this.chooseGameUI.getControl("selectGame") as UICarousel).clearCards();
            for (int i = 1; i <= 3; i++)
            {
                if (gameSettings.keyExists("game" + i + "LevelsUnlocked", Game.Activity))
                {
                    (this.chooseGameUI.getControl("selectGame") as UICarousel).addCard(new carouselCard(this.resumeGameCard));
                }
                else
                {
                    (this.chooseGameUI.getControl("selectGame") as UICarousel).addCard(new carouselCard(this.newGameCard));
                }
            }
            (this.chooseGameUI.getControl("selectGame") as UICarousel).init();
            // Refreshes the stats and delete button for whichever card the rebuilt carousel now
            // selects.
            this.gameChanged(this);
        }

        private void deleteGame(object sender, TouchEventArgs e)
        {
            // Clicks are ignored while gameChanged has the button hidden.
            if (!(sender as UIbutton).isVisible())
            {
                return;
            }
            // The slot is resolved inside the Yes handler, so it is the card selected when the
            // user confirms, not when delete was pressed.
            AlertDialog.Builder builder = new AlertDialog.Builder(Game.Activity);
            builder.SetMessage("Are you sure you want to delete this game?")
                .SetPositiveButton("Yes", (EventHandler<DialogClickEventArgs>)((object sender2, DialogClickEventArgs args) =>
                {
                    int selectedGame = (this.chooseGameUI.getControl("selectGame") as UICarousel).getSelectedCardIndex() + 1;
                    // Also updates the global current slot as a side effect of deleting.
                    MonsterUpAdventures.currentSavedGame = selectedGame;

                    // Only a slot with a LevelsUnlocked key counts as a save; otherwise a message
                    // is shown and nothing is removed.
                    if (gameSettings.keyExists("game" + MonsterUpAdventures.currentSavedGame + "LevelsUnlocked", Game.Activity))
                    {
                        gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "LevelsUnlocked", Game.Activity);
                        gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "LevelsUnlocked", Game.Activity);
                        gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "totalDiamonds", Game.Activity);
                        gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "totalRubins", Game.Activity);
                        gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "monster", Game.Activity);

                        // Per-level keys are removed for levels 1 to 30, which covers the 20
                        // levels that createGameSettings writes.
                        for (int i = 1; i <= 30; i++)
                        {
                            gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "Diamonds", Game.Activity);
                            gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "Rubins", Game.Activity);
                            gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "Stars", Game.Activity);
                            gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "BonusDiamonds", Game.Activity);
                            gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "BonusRubins", Game.Activity);
                            gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "BestTime", Game.Activity);
                        }
                        // Removes the monsterLocked keys numbered 1 to 8, one for each of the
                        // eight monster cards loaded in load.
                        for (int i = 1; i < 9; i++)
                        {
                            gameSettings.DeleteKey("game" + MonsterUpAdventures.currentSavedGame + "monsterLocked" + i, Game.Activity);
                        }

                        (this.chooseGameUI.getControl("selectGame") as UICarousel).getSelectedCard().setTexture(this.newGameCard);

                        AlertCenter.Default.PostMessage("Saved Games", "Game deleted!", Resource.Drawable.iconsmall, null);

                        // Settings are written out only on this path, after every key has been
                        // removed.
                        gameSettings.saveSettings();
                    }
                    else
                    {
                        AlertCenter.Default.PostMessage("Saved Games", "No game save to delete!", Resource.Drawable.icon, null);
                    }

                    // With the monster key gone, the slot reads as -1, so this call hides the
                    // delete button and the info panel.
                    this.gameChanged(this);
                }))
                .SetNegativeButton("No", (EventHandler<DialogClickEventArgs>)((object sender2, DialogClickEventArgs args) =>
                {
                }))
                .SetTitle("Game progress will be lost!");

            builder.Create().Show();
        }

        private void multiplayerStart(object sender, TouchEventArgs e)
        {
            this.currentManager.switchToScreen("gameScreen", drawTransition: false);
            (this.currentManager.getScreen("gameScreen") as mainGameScreen).setMultiplayer(true);
            (this.currentManager.getScreen("gameScreen") as mainGameScreen).setLevel(1);
            (this.currentManager.getScreen("gameScreen") as mainGameScreen).setHeroID(1);
            (this.currentManager.getScreen("gameScreen") as mainGameScreen).loadSpecifics();
            if (MonsterUpAdventures.music)
            {
                General.stopPlayingSong();
                General.startPlayingSong(MonsterUpAdventures.inGameMusic);
                General.setVolume(gameSettings.GetValueOrDefault<float>("volume", 0.5f, Game.Activity));
            }
        }

        /// <summary>
        /// Does not change screens itself: it starts the loading transition, and draw calls
        /// jumpToMapScreen once loadingTimer exceeds 1.
        /// </summary>
        private void goToMap(object sender, TouchEventArgs e)
        {
            MonsterUpAdventuresActivity.adView.Visibility = ViewStates.Invisible;
            loading = true;
            loadingTimer = 0;
            MonsterUpAdventuresActivity.disableAds();
        }

        private void jumpToMapScreen()
        {
            // Clearing loading and setting lastRender ensures this runs only once and that later
            // frames draw just the loading background.
            this.loading = false;
            this.lastRender = true;
            this.currentManager.setScreenEffect(screenManager.transition.fade);
            int selectedGame = (this.chooseGameUI.getControl("selectGame") as UICarousel).getSelectedCardIndex() + 1;
            // createGameSettings reads this global, so it must be set before the new-slot branch
            // below.
            MonsterUpAdventures.currentSavedGame = selectedGame;

            if (gameSettings.keyExists("game" + MonsterUpAdventures.currentSavedGame + "LevelsUnlocked", Game.Activity))
            {
                // An existing save loads its gem totals into the globals before the map screen is
                // created, defaulting to 0 if a key is missing.
                MonsterUpAdventures.totalDiamonds = gameSettings.GetValueOrDefault<int>("game" + selectedGame + "totalDiamonds", 0, Game.Activity);
                MonsterUpAdventures.totalRubins = gameSettings.GetValueOrDefault<int>("game" + selectedGame + "totalRubins", 0, Game.Activity);

                this.currentManager.addScreen(new mapScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
                this.currentManager.switchToScreen("mapScreen", true, drawTransition: true);
                (this.currentManager.getScreen("mapScreen") as mapScreen).unlockLevels(gameSettings.GetValueOrDefault<int>("game" + selectedGame + "LevelsUnlocked", 1, Game.Activity));

                (this.currentManager.getScreen("mapScreen") as mapScreen).setHeroId(gameSettings.GetValueOrDefault<int>("game" + selectedGame + "monster", 1, Game.Activity));
            }
            else
            {
                // A new slot is given default settings first, so the map screen finds the keys
                // populated.
                this.createGameSettings();

                MonsterUpAdventures.totalDiamonds = 0;
                MonsterUpAdventures.totalRubins = 0;
                this.currentManager.addScreen(new mapScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
                (this.currentManager.getScreen("mapScreen") as mapScreen).setHeroId(1);
                this.currentManager.switchToScreen("mapScreen", true, drawTransition: true);
            }
        }

        /// <summary>
        /// Writes a fresh slot only if it has no LevelsUnlocked key: one level unlocked, zero gems,
        /// hero 1, and 20 levels of zero stats with a BestTime string of "99:99".
        /// </summary>
        private void createGameSettings()
        {
            if (!gameSettings.keyExists("game" + MonsterUpAdventures.currentSavedGame + "LevelsUnlocked", Game.Activity))
            {
                gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "LevelsUnlocked", 1, Game.Activity);
                gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "totalDiamonds", 0, Game.Activity);
                gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "totalRubins", 0, Game.Activity);
                gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "monster", 1, Game.Activity);

                for (int i = 1; i <= 20; i++)
                {
                    gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "Diamonds", 0, Game.Activity);
                    gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "Rubins", 0, Game.Activity);
                    gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "Stars", 0, Game.Activity);
                    gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "BonusDiamonds", 0, Game.Activity);
                    gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "BonusRubins", 0, Game.Activity);
                    gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame + "Level" + i + "BestTime", "99:99", Game.Activity);
                }

                gameSettings.saveSettings();
            }
        }

        public override void handleBackButton()
        {
            // The effect is set before switching, so it applies to the transition into the main
            // menu.
            this.currentManager.setScreenEffect(screenManager.transition.moveRight);
            this.currentManager.addScreen(new mainMenuScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
            this.currentManager.switchToScreen("mainMenu", true, drawTransition: true);
        }

        public override void draw(GameTime gameTime)
        {
            float tpf = 0.0f;
            if (this.previousGameTime == 0d)
            {
                this.previousGameTime = gameTime.TotalGameTime.TotalMilliseconds;
            }

            // Frame step in units of 30 ms: a 33 ms frame gives 33 / 30 = 1.1, and the first frame
            // gives 0.
            tpf = (float)(gameTime.TotalGameTime.TotalMilliseconds - this.previousGameTime) / 30;
            this.previousGameTime = gameTime.TotalGameTime.TotalMilliseconds;

            // After the hand-off, only the loading background is drawn until the manager moves to
            // the map screen.
            if (this.lastRender)
            {
                this.currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                this.currentManager.getSpriteBatch().Draw(this.loadingBack, Vector2.Zero, Color.White);
                this.currentManager.getSpriteBatch().End();
                return;
            }

            if (this.loading)
            {
                // While loading, the menu frame goes into renderedMap instead of the screen, so it
                // can be cut into tiles below.
                MonsterUpAdventures.graphics.GraphicsDevice.SetRenderTarget(this.renderedMap);
            }
            this.currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
            this.currentManager.getSpriteBatch().Draw(this.background, Vector2.Zero, Color.White);

            General.drawNewsString(this.currentManager.getSpriteBatch(), MonsterUpAdventures.spriteFont, 20, Color.White);

            // The panel is drawn only for a slot with a hero and unlocked levels; hero ids 1 to 8
            // map to monsterCards indexes 0 to 7.
            if (this.gameHeroId > 0 && this.totalGameLevels > 0)
            {
                this.currentManager.getSpriteBatch().Draw(this.monsterInfo, new Vector2(90, 84), null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                this.currentManager.getSpriteBatch().Draw(monsterCards [this.gameHeroId - 1], new Vector2(90, 84), null, Color.White, 0, Vector2.Zero, 0.6124f, SpriteEffects.None, 0);

                // Each number is drawn in black one pixel up and to the left, then in white on
                // top, which gives it a shadow.
                this.currentManager.getSpriteBatch().DrawString(this.sf, this.totalGameDiamonds.ToString(), new Vector2(259, 99), Color.Black);
                this.currentManager.getSpriteBatch().DrawString(this.sf, this.totalGameRubins.ToString(), new Vector2(259, 134), Color.Black);
                this.currentManager.getSpriteBatch().DrawString(this.sf, this.totalGameLevels.ToString(), new Vector2(259, 169), Color.Black);

                this.currentManager.getSpriteBatch().DrawString(this.sf, this.totalGameDiamonds.ToString(), new Vector2(260, 100), Color.White);
                this.currentManager.getSpriteBatch().DrawString(this.sf, this.totalGameRubins.ToString(), new Vector2(260, 135), Color.White);
                this.currentManager.getSpriteBatch().DrawString(this.sf, this.totalGameLevels.ToString(), new Vector2(260, 170), Color.White);
            }

            this.currentManager.getSpriteBatch().End();

            if ( this.loading )
            {
                MonsterUpAdventures.graphics.GraphicsDevice.SetRenderTarget(null);

                // Tiles are cut once per loading run: 8 columns by 10 rows of 60x80 pixels,
                // covering 480x800, stored column by column so index = i * 10 + j.
                if (this.renderedMapPieces.Count == 0)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            RenderTarget2D piece = new RenderTarget2D(MonsterUpAdventures.graphics.GraphicsDevice, 60, 80);
                            MonsterUpAdventures.graphics.GraphicsDevice.SetRenderTarget(piece);

                            this.currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                            this.currentManager.getSpriteBatch().Draw(this.renderedMap, Vector2.Zero, new Rectangle(i * 60, j * 80, 60, 80), Color.White);
                            this.currentManager.getSpriteBatch().End();
                            MonsterUpAdventures.graphics.GraphicsDevice.SetRenderTarget(null);

                            this.renderedMapPieces.Add(piece);
                        }
                    }
                }

                this.currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                if (this.loading)
                {
                    // At a tpf of 1 the timer gains 0.035 per frame, so it passes 1 after about 29
                    // frames.
                    this.loadingTimer += 0.035f * tpf;
                    // Restores the game viewport after the render-target switches above, which
                    // reset it.
                    MonsterUpAdventures.graphics.GraphicsDevice.Viewport = MonsterUpAdventures.gameViewport;
                    this.currentManager.getSpriteBatch().Draw(this.loadingBack, Vector2.Zero, Color.White);
                    int index = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            // The factor runs from 1 at the top-left tile to (7 + 9) / 5 + 1 = 4.2
                            // at the bottom-right, so tiles vanish from the bottom-right first.
                            // For example, at timer 0.5 tile (2,3) has factor 2 and reaches 1.
                            float timeSpeed = this.loadingTimer * ((i+j)/5f+1);
                            if(timeSpeed > 1)
                            {
                                timeSpeed = 1;
                            }
                            // The offset is half the cropped amount, so at timeSpeed 0.5 a 30x40
                            // crop of the tile's top-left is drawn centred in its cell; at 1 it
                            // has zero size.
                            this.currentManager.getSpriteBatch().Draw(this.renderedMapPieces[index], new Vector2(i * 60 + timeSpeed * 30, j * 80 + timeSpeed * 40), new Rectangle(0, 0, (int)(60 * (1-timeSpeed)), (int)(80 * (1-timeSpeed))), Color.White);
                            index++;
                        }
                    }
                }

                this.currentManager.getSpriteBatch().End();
            }

            // The carousel UI and the base drawing appear only on normal menu frames.
            if (!loading && !lastRender)
            {
                this.chooseGameUI.draw(this.currentManager.getSpriteBatch(), MonsterUpAdventures.globalTransformation);
                base.draw(gameTime);
            }

            // Above 1 even the top-left tile, whose factor is 1, has fully vanished, so the map
            // screen is started.
            if (loading && loadingTimer > 1)
            {
                this.jumpToMapScreen();
            }
        }

        public override void update(GameTime gameTime)
        {
            // The UI and carousel keep updating during the transition too, because update has no
            // loading check.
            this.chooseGameUI.update();
            (this.chooseGameUI.getControl("selectGame") as UICarousel).update();
            base.update(gameTime);
        }
    }
}
