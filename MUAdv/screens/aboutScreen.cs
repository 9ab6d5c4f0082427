/*
 * Runs the credits page: a carousel of three credit cards and six buttons that open web pages,
 * compose emails or move to another screen. load must run before draw or update, because it
 * creates the UI both of them use and attaches every click handler. The info button reads the
 * carousel's selected index to choose a page, so the card order in load and the switch in
 * goToWebsite have to stay in step. Leaving the screen, forward or back, enables ads, picks a
 * slide direction, adds a freshly built target screen and switches to it by name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Engine;
using UserInterface;
using Context = Android.Content.Context;

namespace MUAdv.screens
{
    class aboutScreen : screen
    {
        /// <summary>
        /// Created in load and null until then, so draw and update depend on load having run first.
        /// </summary>
        UI aboutUI;
        Texture2D backgroundTex;
        /// <summary>
        /// Card textures in carousel order; positions 0, 1 and 2 are the indices goToWebsite maps
        /// to pages.
        /// </summary>
        List<Texture2D> creditCards = new List<Texture2D>();

        /// <summary>
        /// The sprite batch argument is not stored; all drawing goes through the screen manager's
        /// batch.
        /// </summary>
        public aboutScreen(ref SpriteBatch sb, ContentManager cm)
            : base(cm)
        {
            screenName = "about";
        }

        public override void load()
        {
            aboutUI = new UI();
            backgroundTex = content.Load<Texture2D>("backgrounds/menu");
            #region Load textures
            Texture2D aboutPanelTex = content.Load<Texture2D>("about/chooser");
            Texture2D btnTex = content.Load<Texture2D>("buttons/howtoplay");
            #endregion

            #region Create UI controls
            // Each button gets its texture twice, a white tint, scale 1 and a second vector of x =
            // 240 minus half the texture width and y = minus the texture height, which centres it
            // on x = 240.
            aboutUI.addControl("howtoplay", new UI.UIbutton(new Vector2(175, 500), new Vector2(240 - btnTex.Width / 2f, -btnTex.Height), btnTex, btnTex, Color.White, 1.0f, Vector2.One));
            (aboutUI.getControl("howtoplay") as UI.UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);

            btnTex = content.Load<Texture2D>("buttons/facebook");
            // The bottom row shares y = 670 and steps 120 apart in x: 10, 130, 250 and 370.
            aboutUI.addControl("facebook", new UI.UIbutton(new Vector2(10, 670), new Vector2(240 - btnTex.Width / 2f, -btnTex.Height), btnTex, btnTex, Color.White, 1.0f, Vector2.One));
            (aboutUI.getControl("facebook") as UI.UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);

            btnTex = content.Load<Texture2D>("buttons/twitter");
            aboutUI.addControl("twitter", new UI.UIbutton(new Vector2(130, 670), new Vector2(240 - btnTex.Width / 2f, -btnTex.Height), btnTex, btnTex, Color.White, 1.0f, Vector2.One));
            (aboutUI.getControl("twitter") as UI.UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);

            btnTex = content.Load<Texture2D>("buttons/tell");
            aboutUI.addControl("tell", new UI.UIbutton(new Vector2(250, 670), new Vector2(240 - btnTex.Width / 2f, -btnTex.Height), btnTex, btnTex, Color.White, 1.0f, Vector2.One));
            (aboutUI.getControl("tell") as UI.UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);

            btnTex = content.Load<Texture2D>("buttons/email");
            aboutUI.addControl("email", new UI.UIbutton(new Vector2(370, 670), new Vector2(240 - btnTex.Width / 2f, -btnTex.Height), btnTex, btnTex, Color.White, 1.0f, Vector2.One));
            (aboutUI.getControl("email") as UI.UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);

            btnTex = content.Load<Texture2D>("buttons/info");
            aboutUI.addControl("info", new UI.UIbutton(new Vector2(215, 50), new Vector2(240 - btnTex.Width / 2f, -btnTex.Height), btnTex, btnTex, Color.White, 1.0f, Vector2.One));
            (aboutUI.getControl("info") as UI.UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
            #endregion

            #region Create control event handlers
            // Handlers are attached only after every control has been added, since getControl
            // finds each one by the name given to addControl.
            aboutUI.getControl("howtoplay").Clicked += new UI.control.ClickedEventHandler(goToHowToPlay);
            aboutUI.getControl("facebook").Clicked += new UI.control.ClickedEventHandler(goToFacebook);
            aboutUI.getControl("twitter").Clicked += new UI.control.ClickedEventHandler(goToTwitter);
            aboutUI.getControl("tell").Clicked += new UI.control.ClickedEventHandler(goToTellAFriend);
            aboutUI.getControl("email").Clicked += new UI.control.ClickedEventHandler(goToEmail);
            aboutUI.getControl("info").Clicked += new UI.control.ClickedEventHandler(goToWebsite);
            #endregion

            (aboutUI.getControl("howtoplay") as UI.UIbutton).setPushEffect(0);
            (aboutUI.getControl("facebook") as UI.UIbutton).setPushEffect(0);
            (aboutUI.getControl("twitter") as UI.UIbutton).setPushEffect(0);
            (aboutUI.getControl("tell") as UI.UIbutton).setPushEffect(0);
            (aboutUI.getControl("email") as UI.UIbutton).setPushEffect(0);
            (aboutUI.getControl("info") as UI.UIbutton).setPushEffect(0);

            #region Add cards to carousel
            // Load order fixes the card indices: coding is 0, graphics 1 and music 2, which the
            // switch in goToWebsite relies on.
            creditCards.Add(content.Load<Texture2D>("about/coding"));
            creditCards.Add(content.Load<Texture2D>("about/graphics"));
            creditCards.Add(content.Load<Texture2D>("about/music"));
            aboutUI.addControl("about", new UI.UICarousel(new Vector2(0, 100), aboutPanelTex, Color.White, 1f, 1f, 160f));
            // Every card is added before init is called, so the carousel is initialised with all
            // three.
            foreach (var texture in creditCards)
            {
                (aboutUI.getControl("about") as UI.UICarousel).addCard(new UI.carouselCard(texture));
            }
            (aboutUI.getControl("about") as UI.UICarousel).init();
            #endregion

            loaded = true;
        }

        #region Event handlers
        private void goToFacebook(object sender, TouchEventArgs e)
        {
            Game.Activity.StartActivity(General.goToURL("https://www.facebook.com/pages/example-game-page"));
        }
        private void goToTwitter(object sender, TouchEventArgs e)
        {
            Game.Activity.StartActivity(General.goToURL("https://twitter.com/#!/example_studio"));
        }
        private void goToTellAFriend(object sender, TouchEventArgs e)
        {
            Game.Activity.StartActivity(General.sendEmail("", "MonsterUp Adventures", "MonsterUp Adventures for Android is awesome! I just wanted to let you know! Go to http://www.studio.example or  http://www.game.example and download it TODAY!"));
        }
        private void goToEmail(object sender, TouchEventArgs e)
        {
            Game.Activity.StartActivity(General.sendEmail("support@studio.example", "Question/Support request for MonsterUp Adventures", ""));
        }
        private void goToWebsite(object sender, TouchEventArgs e)
        {
            // Opens the page for the card currently selected; an index other than 0, 1 or 2
            // matches no case and nothing opens.
            switch ((aboutUI.getControl("about") as UI.UICarousel).getSelectedCardIndex())
            {
                case 0:
                    Game.Activity.StartActivity(General.goToURL("http://www.studio.example"));
                    break;
                case 1:
                    Game.Activity.StartActivity(General.goToURL("http://www.graphics.example"));
                    break;
                case 2:
                    Game.Activity.StartActivity(General.goToURL("http://www.music.example/apps/blog"));
                    break;
            }
        }
        private void goToHowToPlay(object sender, TouchEventArgs e)
        {
            // A new how-to-play screen is built on each visit and switched to by name with a
            // moveLeft transition; handleBackButton uses moveRight for the opposite direction.
            MonsterUpAdventuresActivity.enableAds();
            currentManager.setScreenEffect(screenManager.transition.moveLeft);
            currentManager.addScreen(new howToPlayScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
            currentManager.switchToScreen("howtoplay", true);
        }
        #endregion

        public override void draw(GameTime gameTime)
        {
            // Until load has set backgroundTex, the background, news line and version text are
            // skipped; the UI is drawn afterwards in its own pass once End has been called.
            if (backgroundTex != null)
            {
                currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                currentManager.getSpriteBatch().Draw(backgroundTex, Vector2.Zero, Color.White);
                General.drawNewsString(currentManager.getSpriteBatch(), MonsterUpAdventures.spriteFont, 20f, Color.White);
                // The version is cut from the assembly full name: the text after the first '=' up
                // to the next comma, so "Name, Version=a.b.c.d, Culture=..." gives "v.a.b.c.d".
                General.drawStringCentered("v." + System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('=')[1].Split(',')[0], 3f, 790, Color.White, MonsterUpAdventures.spriteFont, ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.screenSizeX, true);
                currentManager.getSpriteBatch().End();
            }
            aboutUI.draw(currentManager.getSpriteBatch(), MonsterUpAdventures.globalTransformation);
            base.draw(gameTime);
        }
        /// <summary>
        /// The carousel's own update runs before the UI's general update on every frame.
        /// </summary>
        public override void update(GameTime gameTime)
        {
            (aboutUI.getControl("about") as UI.UICarousel).update();
            aboutUI.update();
            base.update(gameTime);
        }
        public override void handleBackButton()
        {
            // Returns to a newly built main menu, sliding right, the opposite direction to the
            // move into the how-to-play screen.
            MonsterUpAdventuresActivity.enableAds();
            currentManager.setScreenEffect(screenManager.transition.moveRight);
            currentManager.addScreen(new mainMenuScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
            currentManager.switchToScreen("mainMenu", true);
        }
    }
}
