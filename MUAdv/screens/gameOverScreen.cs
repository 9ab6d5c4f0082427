/*
 * Plays an ending sequence as a state machine driven by update: three full images shown in turn,
 * each slid left by up to 480 pixels, followed by a fading end title. currentScreen picks the
 * image, scrollPosition drives both the slide and the pauses, fadeToBlack fades the image out or
 * back in, and theendalpha fades in the title, while draw only reads these fields. After the title
 * has faded in, or when back is pressed, the screen switches to a new main menu and restarts the
 * in-game music if music is on.
 */
using Microsoft.Xna.Framework;
using Engine;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace MUAdv.screens
{
    class gameOverScreen : screen
    {
        Texture2D background1, background2, background3, theend;
        /// <summary>
        /// Image brightness: 1 is fully shown; it drops toward 0 after image 1 and rises back to 1
        /// before image 2 slides.
        /// </summary>
        float fadeToBlack = 1f;
        int currentScreen = 0;
        /// <summary>
        /// Drives both the slide and the timing; values past 480 keep counting as a hold while draw
        /// clamps the offset.
        /// </summary>
        float scrollPosition = 0f;
        /// <summary>
        /// End-title opacity, raised only during the hold after the last image.
        /// </summary>
        float theendalpha = 0f;

        public gameOverScreen(ref SpriteBatch sb, ContentManager cm) : base(cm)
        {
            screenName = "gameover";
            drawAds = false;
        }

        public override void handleBackButton()
        {
            // Back skips the rest of the sequence, and unlike the automatic exit it sets no
            // transition effect.
            currentManager.addScreen(new mainMenuScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
            currentManager.switchToScreen("mainMenu", true);
            playInGameMusic();
        }

        void playInGameMusic()
        {
            if (MonsterUpAdventures.music)
            {
                General.startPlayingSong(MonsterUpAdventures.inGameMusic);
                // Volume comes from saved settings, or 0.5 if none is stored.
                General.setVolume(gameSettings.GetValueOrDefault<float>("volume", 0.5f, Game.Activity));
            }
        }

        public override void load()
        {
            background1 = content.Load<Texture2D>("GameOver/gameover1");
            background2 = content.Load<Texture2D>("GameOver/gameover2");
            background3 = content.Load<Texture2D>("GameOver/gameover3");
            theend = content.Load<Texture2D>("GameOver/theEnd");
            loaded = true;
        }

        public override void draw(GameTime gameTime)
        {
            Texture2D tex = background1;
            switch (currentScreen)
            {
                case 0:
                    tex = background1;
                    break;
                case 1:
                    tex = background2;
                    break;
                case 2:
                    tex = background3;
                    break;
            }
            // The offset is the negated scroll value clamped at -480, so the image stops one
            // screen width to the left while scrollPosition keeps counting.
            float pos = -scrollPosition;
            if (pos < -480f) pos = -480f;

            currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
            // Multiplying the color by fadeToBlack scales tint and alpha together, darkening the
            // image as it drops.
            currentManager.getSpriteBatch().Draw(tex, new Vector2(pos, 0f), Color.White * fadeToBlack);

            // draw the end
            if (theendalpha > 0f)
            {
                currentManager.getSpriteBatch().Draw(theend, new Vector2(240 - (float)theend.Width / 2, 50f), Color.White * theendalpha);
            }
            currentManager.getSpriteBatch().End();
            base.draw(gameTime);
        }

        public override void init()
        {
            base.init();
        }

        public override void update(GameTime gameTime)
        {
            // First stage: from 0, scrollPosition is set to 1 and then grows by 1/40 of itself
            // each update, taking about 222 updates to reach 240, so the slide starts slowly and
            // speeds up.
            if (scrollPosition < 240f)
            {
                // While image 2 is still dark, scrolling is held at 0 and brightness rises by
                // 0.010 per update, about 100 updates from 0 to 1.
                if (currentScreen == 2 && fadeToBlack < 1f)
                {
                    fadeToBlack += 0.010f;
                    scrollPosition = 0f;
                }
                else if (scrollPosition > 0f)
                {
                    scrollPosition += scrollPosition / 40f;
                }
                else
                {
                    scrollPosition = 1f;
                }
            }
            else if (scrollPosition < 480f)
            {
                // Second stage eases toward 500: from 240 the gap of 260 shrinks by 1/40 each
                // update and passes 480 after about 100 updates, so the slide slows down.
                scrollPosition += (500f - scrollPosition) / 40f;
            }
            else
            {
                // Third stage counts up by one per update until 600, a hold of about 120 updates
                // with the image clamped at -480.
                scrollPosition++;
                if (scrollPosition >= 480f + 120f)
                {
                    if (currentScreen == 0)
                    {
                        currentScreen = 1;
                        scrollPosition = 0f;
                    }
                    else if (currentScreen == 1)
                    {
                        // Image 1 fades out by 0.007 per update, about 143 updates, and
                        // scrollPosition is pinned at 600 so this branch runs again on each
                        // update.
                        if (fadeToBlack > 0f)
                        {
                            fadeToBlack -= 0.007f;
                            scrollPosition = 480 + 120;
                        }
                        else
                        {
                            currentScreen = 2;
                            scrollPosition = 0f;
                        }
                    }
                    else if (currentScreen == 2)
                    {
                        // Once image 2 has finished sliding, the title gains 0.005 per update and
                        // the screen leaves after it passes 2.0, about 400 updates; fadeToBlack is
                        // set back to exactly 1 in case the fade-in overshot.
                        if (fadeToBlack >= 1f)
                        {
                            fadeToBlack = 1f;
                            theendalpha += 0.005f;
                            if (theendalpha > 2.0f)
                            {
                                currentManager.setScreenEffect(screenManager.transition.fade);
                                currentManager.addScreen(new mainMenuScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
                                currentManager.switchToScreen("mainMenu", true);
                                playInGameMusic();
                            }
                        }
                    }
                    else
                    {
                        // end of the screen state. switch screens
                        currentManager.setScreenEffect(screenManager.transition.fade);
                        // Any other currentScreen value leaves for the main menu at once.
                        currentManager.addScreen(new mainMenuScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
                        currentManager.switchToScreen("mainMenu", true);
                        playInGameMusic();
                    }
                }
            }
            base.update(gameTime);
        }
    }
}
