/*
 * Runs the shop screen. Here the player scrolls through eight monster cards, spends diamonds and
 * rubies to unlock locked monsters and picks the active monster. When the store is enabled, the
 * player can also buy gem packs or a level unlock through in-app billing. load builds every
 * texture and control, hooks up the click and card-change handlers, then calls updateLocks, which
 * rebuilds the per-save lock flags and reselects the first card. Paid purchases and server
 * responses both end in processCommand, which turns a command code and a numeric argument into
 * level unlocks or gem credits saved under keys prefixed with the current saved game number.
 */
using System;
using System.IO;
using System.Timers;
using System.Threading;
using System.Collections.Generic;
using System.Net;
using Android.Content;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views.Animations;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Engine;
using UserInterface;
using Xamarin.InAppBilling;
using Xamarin.Controls;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using UICarousel = UserInterface.UI.UICarousel;
using UIbutton = UserInterface.UI.UIbutton;
using carouselCard = UserInterface.UI.carouselCard;

namespace MUAdv.screens
{
    class shopScreen : screen
    {
        /// <summary>
        /// Card textures in carousel order; index i is monster number i + 1, and the same index is
        /// used in monsterLocked and monsterPowers.
        /// </summary>
        List<Texture2D> monsterCards = new List<Texture2D>();
        /// <summary>
        /// Lock flag per monster, filled by updateLocks; entry 0 is always false, so monster 1 can
        /// never be locked.
        /// </summary>
        List<bool> monsterLocked = new List<bool>();
        List<Texture2D> monsterPowers = new List<Texture2D>();
        Texture2D background;
        Texture2D cardSelector = null;
        Texture2D IAPSelector = null;
        Texture2D cardSelectorLocked;
        bool currentMonsterLocked = false;
        Texture2D diamond;
        Texture2D priceTag;
        Texture2D rubin;
        SpriteFont sf;
        SpriteFont sfkey;
        UI shopUI;
        Sprite heroShop;
        List<Texture2D> IAPCards = new List<Texture2D>();
        /// <summary>
        /// Picks the hero sprite sheet "monsters/monster{id}" when load runs and again on each
        /// Enter; setHeroId changes only the texture, not this field.
        /// </summary>
        public int currentHeroID = 1;
        /// <summary>
        /// Product details for the pending in-app purchase, set by goToBuyNow from the selected IAP
        /// card and passed on to buyItem.
        /// </summary>
        bool consumable = false;
        /// <summary>
        /// Turned into UTF-8 bytes in doneGettingResponse.
        /// </summary>
        string encryptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Parsed as an integer and used as the base of the server response checksum in
        /// doneGettingResponse.
        /// </summary>
        string lastChecksum = string.Empty;
        string command = string.Empty;
        string argument = string.Empty;
        string Id = string.Empty;
        System.Timers.Timer tmr = new System.Timers.Timer();

        /// <summary>
        /// The sprite batch argument is not stored; all drawing goes through currentManager's
        /// sprite batch. Ads are turned off for this screen.
        /// </summary>
        public shopScreen(ref SpriteBatch sb, ContentManager cm)
            : base(cm)
        {
            this.screenName = "shop";
            this.drawAds = false;
        }

        /// <summary>
        /// Monster 1 is always unlocked. Monsters 2 to 8 read "game{save}monsterLocked{n}" with a
        /// default of true, so any monster never saved as unlocked shows as locked. For example,
        /// save 2 and monster 5 read "game2monsterLocked5". This must run after load has created
        /// the "selectMonster" carousel, because it ends by reselecting card 0.
        /// </summary>
        public void updateLocks()
        {
            monsterLocked.Clear();
            monsterLocked.Add(false);
            monsterLocked.Add(gameSettings.GetValueOrDefault<bool>("game" + MonsterUpAdventures.currentSavedGame.ToString() + "monsterLocked2", true, Game.Activity));
            monsterLocked.Add(gameSettings.GetValueOrDefault<bool>("game" + MonsterUpAdventures.currentSavedGame.ToString() + "monsterLocked3", true, Game.Activity));
            monsterLocked.Add(gameSettings.GetValueOrDefault<bool>("game" + MonsterUpAdventures.currentSavedGame.ToString() + "monsterLocked4", true, Game.Activity));
            monsterLocked.Add(gameSettings.GetValueOrDefault<bool>("game" + MonsterUpAdventures.currentSavedGame.ToString() + "monsterLocked5", true, Game.Activity));
            monsterLocked.Add(gameSettings.GetValueOrDefault<bool>("game" + MonsterUpAdventures.currentSavedGame.ToString() + "monsterLocked6", true, Game.Activity));
            monsterLocked.Add(gameSettings.GetValueOrDefault<bool>("game" + MonsterUpAdventures.currentSavedGame.ToString() + "monsterLocked7", true, Game.Activity));
            monsterLocked.Add(gameSettings.GetValueOrDefault<bool>("game" + MonsterUpAdventures.currentSavedGame.ToString() + "monsterLocked8", true, Game.Activity));
            (shopUI.getControl("selectMonster") as UICarousel).selectCard(0, true);
        }
        /// <summary>
        /// Order matters here: cards must be added to each carousel before init, and the buttons
        /// must exist before updateLocks runs at the end.
        /// </summary>
        public override void load()
        {
            background = content.Load<Texture2D>("backgrounds/shop");

            monsterCards.Add(content.Load<Texture2D>("cards/card1"));
            monsterCards.Add(content.Load<Texture2D>("cards/card2"));
            monsterCards.Add(content.Load<Texture2D>("cards/card3"));
            monsterCards.Add(content.Load<Texture2D>("cards/card4"));
            monsterCards.Add(content.Load<Texture2D>("cards/card5"));
            monsterCards.Add(content.Load<Texture2D>("cards/card6"));
            monsterCards.Add(content.Load<Texture2D>("cards/card7"));
            monsterCards.Add(content.Load<Texture2D>("cards/card8"));

            monsterPowers.Add(content.Load<Texture2D>("cards/monster1special"));
            monsterPowers.Add(content.Load<Texture2D>("cards/monster2special"));
            monsterPowers.Add(content.Load<Texture2D>("cards/monster3special"));
            monsterPowers.Add(content.Load<Texture2D>("cards/monster4special"));
            monsterPowers.Add(content.Load<Texture2D>("cards/monster5special"));
            monsterPowers.Add(content.Load<Texture2D>("cards/monster6special"));
            monsterPowers.Add(content.Load<Texture2D>("cards/monster7special"));
            monsterPowers.Add(content.Load<Texture2D>("cards/monster8special"));

            // IAP card textures load only when the store is enabled. Their order sets the carousel
            // index that goToBuyNow maps to products: 0 and 1 are diamond packs, 2 and 3 are ruby
            // packs, and 4 is all levels.
            if (General._isStoreEnabled)
            {
                IAPCards.Add(content.Load<Texture2D>("cards/10kd"));
                IAPCards.Add(content.Load<Texture2D>("cards/4kd"));
                IAPCards.Add(content.Load<Texture2D>("cards/1kr"));
                IAPCards.Add(content.Load<Texture2D>("cards/400r"));
                IAPCards.Add(content.Load<Texture2D>("cards/alllevels"));
                IAPSelector = content.Load<Texture2D>("cards/selectIAP");
            }

            monsterPowers.Add(content.Load<Texture2D>("cards/monster1special"));
            cardSelector = content.Load<Texture2D>("cards/selectormonster");
            cardSelectorLocked = content.Load<Texture2D>("cards/selector_locked");
            rubin = content.Load<Texture2D>("jewels/rubin");
            diamond = content.Load<Texture2D>("jewels/diamond");
            sf = content.Load<SpriteFont>("fonts/new");
            sfkey = content.Load<SpriteFont>("fonts/new_big");
            priceTag = content.Load<Texture2D>("jewels/pricetag");

            shopUI = new UI();
            // The last argument is 480 divided by the card count, which gives 60 for the eight
            // monster cards.
            shopUI.addControl("selectMonster", new UICarousel(new Vector2(120, 100), cardSelector, Color.White, 1.0f, 1f, 480f / monsterCards.Count));


            foreach (Texture2D cardtex in monsterCards)
            {
                (shopUI.getControl("selectMonster") as UICarousel).addCard(new carouselCard(cardtex));
            }

            if (General._isStoreEnabled)
            {
                // Centered on x = 240 by subtracting half the selector width. With five IAP cards
                // the last argument is 300 / 5 = 60.
                shopUI.addControl("IAPCards", new UICarousel(new Vector2(240-(IAPSelector.Width/2f), 680), IAPSelector, Color.White, 1.0f, 1f, 300f / IAPCards.Count));

                foreach (Texture2D cardtex in IAPCards)
                {
                    (shopUI.getControl("IAPCards") as UICarousel).addCard(new carouselCard(cardtex));
                }
            }
            (shopUI.getControl("selectMonster") as UICarousel).init();
            (shopUI.getControl("selectMonster") as UICarousel).Released += new UI.control.ReleasedEventHandler(allowClick);
            (shopUI.getControl("selectMonster") as UICarousel).onCardChanged += new UICarousel.CardChangedEvent(checkIfLocked);

            if (General._isStoreEnabled)
            {
                (shopUI.getControl("IAPCards") as UICarousel).init();
            }
            Texture2D buttonTexture = content.Load<Texture2D>("buttons/unlock");
            // The second position has a y of minus the texture height, which puts it just above
            // the top edge. The button starts disabled and hidden; checkIfLocked shows it only
            // when the selected monster is locked.
            shopUI.addControl("unlock", new UIbutton(new Vector2(70-(buttonTexture.Width/2f), 350), new Vector2(70 - (buttonTexture.Width / 2f), -buttonTexture.Height), buttonTexture, buttonTexture, Color.White, 1f, Vector2.One));
            (shopUI.getControl("unlock") as UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
            (shopUI.getControl("unlock") as UIbutton).enable(false);
            (shopUI.getControl("unlock") as UIbutton).setVisible(false);
            // The select button below shares this position. checkIfLocked keeps exactly one of the
            // two visible and enabled, so they never overlap on screen.
            shopUI.getControl("unlock").Clicked += new UI.control.ClickedEventHandler(unlockMonster);

            buttonTexture = content.Load<Texture2D>("buttons/change");
            shopUI.addControl("select", new UIbutton(new Vector2(70-(buttonTexture.Width/2f), 350), new Vector2(70 - (buttonTexture.Width / 2f), -buttonTexture.Height), buttonTexture, buttonTexture, Color.White, 1f, Vector2.One));
            (shopUI.getControl("select") as UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);

            buttonTexture = content.Load<Texture2D>("buttons/buy");
            // With the store disabled no "buy" control is created, which is why its push-effect
            // call further down uses the null-conditional operator.
            if (!General._isStoreEnabled)
            {                
            }
            else
            {
                shopUI.addControl("buy", new UIbutton(new Vector2(240 - (buttonTexture.Width / 2f), 520), new Vector2(178, -buttonTexture.Height), buttonTexture, buttonTexture, Color.White, 1f, Vector2.One));
                (shopUI.getControl("buy") as UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
                shopUI.getControl("buy").Clicked += new UI.control.ClickedEventHandler(goToBuyNow);
            }

            // Starts with monster 1's power texture; draw swaps in the selected monster's power
            // texture every frame.
            buttonTexture = content.Load<Texture2D>("cards/monster1special");
            shopUI.addControl("specialpower", new UIbutton(new Vector2(240 - (buttonTexture.Width / 2f), 320), new Vector2(240 - (buttonTexture.Width / 2f), -buttonTexture.Height), buttonTexture, buttonTexture, Color.White, 1f, Vector2.One));
            (shopUI.getControl("specialpower") as UIbutton).setSoundEffect(ref MonsterUpAdventures.buttonClickSfx);
            shopUI.getControl("specialpower").Clicked += new UI.control.ClickedEventHandler(explainPower);


            shopUI.getControl("select").Clicked += new UI.control.ClickedEventHandler(switchMonster);

            (shopUI.getControl("unlock") as UIbutton).setPushEffect(0);
            (shopUI.getControl("buy") as UIbutton)?.setPushEffect(0);
            (shopUI.getControl("select") as UIbutton).setPushEffect(0);

            // Preview sprite of the current hero, set to play the "move" animation in ping-pong
            // mode, back and forth.
            heroShop = new Sprite(content.Load<Texture2D>("monsters/monster" + currentHeroID.ToString()), new Vector2(75, 600), 20, 5, 4, 0.9f);
            SpriteAnimation moveAnim = new SpriteAnimation("move", 0, 5, 50);
            moveAnim.setAnimationType(SpriteAnimation.animationType.pingPong);
            heroShop.addAnimation(moveAnim);
            heroShop.setCurrentAnimation("move");
            // Each time the screen is entered, the hero texture is reloaded from currentHeroID and
            // the control positions are reset.
            this.Enter += new EnterScreen(resetButtonPositions);

            updateLocks();
            loaded = true;
        }
        /// <summary>
        /// Without the store, opens the web store page through an activity intent. With the store,
        /// maps the selected IAP card to a product ID, a consumable flag and the command and
        /// argument that processCommand applies after a successful purchase. For example, card
        /// index 2 gives command "3" and argument "1000", which adds 1000 rubies.
        /// </summary>
        public void goToBuyNow(object sender, TouchEventArgs e)
        {
            if (!General._isStoreEnabled)
            {
                Game.Activity.StartActivity(General.goToURL("http://www.zalvilin.com/store/products/"));
            }
            else
            {
                switch ((shopUI.getControl("IAPCards") as UICarousel).getSelectedCardIndex())
                {
                    case 0:
                        Id = "com.zalvilin.monsterupadventures.10kdiamonds";
                        consumable = true;
                        command = "2";
                        argument = "10000";
                        break;
                    case 1:
                        Id = "com.zalvilin.monsterupadventures.4kdiamonds";
                        consumable = true;
                        command = "2";
                        argument = "4000";
                        break;
                    case 2:
                        Id = "com.zalvilin.monsterupadventures.1krubies";
                        consumable = true;
                        command = "3";
                        argument = "1000";
                        break;
                    case 3:
                        Id = "com.zalvilin.monsterupadventures.400rubies";
                        consumable = true;
                        command = "3";
                        argument = "400";
                        break;
                    case 4:
                        Id = "com.zalvilin.monsterupadventures.alllevels";
                        consumable = false;
                        command = "1";
                        argument = "20";
                        break;
                    // An out-of-range index clears Id so that no purchase starts; command,
                    // argument and consumable keep their earlier values but are not used.
                    default:
                        Id = string.Empty;
                        break;
                }
                if (Id != string.Empty)
                {
                    // With a debugger attached, the real product is swapped for Android billing's
                    // static test product, so purchases can be tried without a real charge.
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        Id = "android.test.purchased";
                    }
                    buyItem(Id, command, argument, consumable);
                }
            }
        }

        /// <summary>
        /// BuyProduct's return value only says whether the request could be started; the result of
        /// the purchase itself arrives later in the callback. Gems or levels are granted only when
        /// that callback reports success, using the values captured from the parameters.
        /// </summary>
        private void buyItem(string Id, string command, string argument, bool consumable)
        {
            bool API = AndroidIAP.BuyProduct(Id, consumable,
            purchased =>
            {
                if (purchased)
                {
                    processCommand(command, argument);
                }
                else
                {
                    string message = "There was a problem buying the monsters:(";

                    Xamarin.Controls.AlertCenter.Default.PostMessage("Error", message, Resource.Drawable.icon, null);
                }
            });
            // false means the billing request never started, so a connection error is shown and
            // the callback is not relied on.
            if (!API)
            {
                string message = "Error connecting - make sure you are online!";
                Xamarin.Controls.AlertCenter.Default.PostMessage("Error", message, Resource.Drawable.icon, null);
            }
        }
        /// <summary>
        /// Sends a POST with no body to the given URL and returns at once. The request object is
        /// passed as the async state so that doneGettingResponse can finish it.
        /// </summary>
        private void sendRequest(string request)
        {
            string url = request;

            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = WebRequestMethods.Http.Post;

            req.BeginGetResponse(doneGettingResponse, req);

        }

        /// <summary>
        /// Runs when the asynchronous POST completes. Any exception while getting or reading the
        /// response leaves response empty. On a non-OK status the response also stays empty, so
        /// after the "Problem with code validation!" alert the empty string fails the three-field
        /// check and "Invalid code!" is posted too.
        /// </summary>
        private void doneGettingResponse(IAsyncResult result)
        {
            string response = string.Empty;
            var oReq = (HttpWebRequest)result.AsyncState;

            try
            {
                HttpWebResponse oResp = (HttpWebResponse)oReq.EndGetResponse(result);
                if (oResp.StatusCode != HttpStatusCode.OK)
                {
                    AlertCenter.Default.PostMessage("Redeem", "Problem with code validation!", Resource.Drawable.icon, null);
                }
                else
                {
                    using (var streamReader = new StreamReader(oResp.GetResponseStream()))
                    {
                        response = streamReader.ReadToEnd();
                    }
                }
            }
            catch
            {
                response = string.Empty;
            }
            // A body of exactly "0" is a rejection from the server.
            if (response != "0")
            {
                // A valid body has three space-separated fields, "command argument checksum".
                // Splitting on single spaces keeps empty fields, so two spaces in a row leave an
                // empty argument.
                string[] values = response.Split(new string[] { " " }, StringSplitOptions.None);
                if (values.Count() == 3)
                {
                    // An empty argument counts as 0, so the checksum formula and processCommand
                    // can parse it.
                    if (values[1] == string.Empty)
                    {
                        values[1] = "0";
                    }
                    // The checksum must equal lastChecksum + 32 × command + 64 × argument. For
                    // example, lastChecksum 5 with the body "2 100 6469" gives 5 + 64 + 6400 =
                    // 6469, which matches, so 100 diamonds are added. A non-numeric field makes
                    // int.Parse throw, and this code is outside the try block.
                    if (values[2] == (int.Parse(lastChecksum) + 32 * int.Parse(values[0]) + 64 * int.Parse(values[1])).ToString())
                    {
                        Encoding encoding = Encoding.UTF8;
                        byte[] key = encoding.GetBytes(encryptionPassword);

                        string command = values[0];
                        string argument = values[1];

                        processCommand(command, argument);
                    }
                    else
                    {
                        AlertCenter.Default.PostMessage("Redeem", "Invalid code!", Resource.Drawable.icon, null);
                    }
                }
                else
                {
                    AlertCenter.Default.PostMessage("Redeem", "Invalid code!", Resource.Drawable.icon, null);
                }
            }
            else
            {
                AlertCenter.Default.PostMessage("Redeem", "Invalid code!", Resource.Drawable.icon, null);
            }
        }
        /// <summary>
        /// Command "1" unlocks levels, "2" adds diamonds and "3" adds rubies; any other code does
        /// nothing. The argument must parse as an integer. Totals and level counts are stored under
        /// "game{save}…" keys for the current saved game.
        /// </summary>
        private void processCommand(string command, string argument)
        {
            switch (command)
            {
                // The map screen unlocks levels every time, but the stored count only goes up and
                // the alert appears only when the argument is larger. For example, with 12 stored
                // and argument 20, 20 is stored; with 25 stored, nothing is written.
                case "1":
                    (currentManager.getScreen("mapScreen") as mapScreen).unlockLevels(int.Parse(argument));
                    if (gameSettings.GetValueOrDefault<int>("game" + MonsterUpAdventures.currentSavedGame.ToString() + "LevelsUnlocked", 1, Game.Activity) < int.Parse(argument))
                    {
                        gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame.ToString() + "LevelsUnlocked", int.Parse(argument), Game.Activity);
                        AlertCenter.Default.PostMessage("Monster Shop", argument + " levels unlocked.", Resource.Drawable.iconsmall, null);
                    }
                    break;
                case "2":
                    // The in-memory total is updated first and then written, so the screen's
                    // counter and the stored value stay the same.
                    MonsterUpAdventures.totalDiamonds += int.Parse(argument);
                    gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame.ToString() + "totalDiamonds", MonsterUpAdventures.totalDiamonds, Game.Activity);
                    AlertCenter.Default.PostMessage("Monster Shop", argument + " diamonds added.", Resource.Drawable.iconsmall, null);
                    break;
                case "3":
                    MonsterUpAdventures.totalRubins += int.Parse(argument);
                    gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame.ToString() + "totalRubins", MonsterUpAdventures.totalRubins, Game.Activity);
                    AlertCenter.Default.PostMessage("Monster Shop", argument + " rubins added.", Resource.Drawable.iconsmall, null);
                    break;
            }
        }
        /// <summary>
        /// Enter handler: brings the preview back in line with currentHeroID and puts every UI
        /// control back in its starting position.
        /// </summary>
        private void resetButtonPositions(object sender)
        {
            heroShop.setTexture(content.Load<Texture2D>("monsters/monster" + currentHeroID.ToString()));
            shopUI.resetControlPositions();
        }
        /// <summary>
        /// The selected index + 1 gives monster numbers 1 to 8, one message each; any other value
        /// shows nothing.
        /// </summary>
        private void explainPower(object sender, TouchEventArgs e)
        {
            switch ((shopUI.getControl("selectMonster") as UICarousel).getSelectedCardIndex() + 1)
            {
                case 1:
                    AlertCenter.Default.PostMessage("Special power", "No special power", Resource.Drawable.iconsmall, null);
                    break;
                case 2:
                    AlertCenter.Default.PostMessage("Special power", "Sticks to platforms", Resource.Drawable.iconsmall, null);
                    break;
                case 3:
                    AlertCenter.Default.PostMessage("Special power", "Slow motion", Resource.Drawable.iconsmall, null);
                    break;
                case 4:
                    AlertCenter.Default.PostMessage("Special power", "Magic platform on demand", Resource.Drawable.iconsmall, null);
                    break;
                case 5:
                    AlertCenter.Default.PostMessage("Special power", "Equipped with Giant Slingshot", Resource.Drawable.iconsmall, null);
                    break;
                case 6:
                    AlertCenter.Default.PostMessage("Special power", "Magnet to attract gems", Resource.Drawable.iconsmall, null);
                    break;
                case 7:
                    AlertCenter.Default.PostMessage("Special power", "Teleportation", Resource.Drawable.iconsmall, null);
                    break;
                case 8:
                    AlertCenter.Default.PostMessage("Special power", "Can destroy dangerous platforms", Resource.Drawable.iconsmall, null);
                    break;
                case 9:
                    break;
            }
        }
        /// <summary>
        /// Trial builds cannot unlock monsters. Monster n costs n × 200 diamonds and n × 15 rubies,
        /// the same numbers draw shows on the price tag. For example, monster 3 needs at least 600
        /// diamonds and 45 rubies.
        /// </summary>
        private void unlockMonster(object sender, TouchEventArgs e)
        {
            if (MonsterUpAdventures.isTrial)
            {
                return;
            }
            int monster = (shopUI.getControl("selectMonster") as UICarousel).getSelectedCardIndex() + 1;
            bool purchase = false;
            // With a debugger attached the unlock is free and no gems are taken.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                purchase = true;
            }
            else
            {
                purchase = (MonsterUpAdventures.totalDiamonds >= monster * 200 && MonsterUpAdventures.totalRubins >= monster * 15);
            }
            if (purchase)
            {
                if (!System.Diagnostics.Debugger.IsAttached)
                {
                    MonsterUpAdventures.totalDiamonds -= monster * 200;
                    MonsterUpAdventures.totalRubins -= monster * 15;
                }
                // Saves the unlock flag and both new balances for the current save, then
                // saveSettings writes them out.
                monsterLocked.Add(gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame.ToString() + "monsterLocked" + monster.ToString(), false, Game.Activity));
                monsterLocked.Add(gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame.ToString() + "totalDiamonds", MonsterUpAdventures.totalDiamonds , Game.Activity));
                monsterLocked.Add(gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame.ToString() + "totalRubins", MonsterUpAdventures.totalRubins, Game.Activity));

                gameSettings.saveSettings();

                // The selected card's id indexes monsterLocked. Clearing the flag there and
                // calling checkIfLocked swaps the unlock button for the select button straight
                // away.
                carouselCard card = (shopUI.getControl("selectMonster") as UICarousel).getSelectedCard();
                int id = card.getId();
                
                monsterLocked[id] = false;
                currentMonsterLocked = monsterLocked[id];
                checkIfLocked(this);

                AlertCenter.Default.PostMessage("Shop", "Monster unlocked!", Resource.Drawable.iconsmall, null);
            }
            else
            {
                AlertCenter.Default.PostMessage("Shop", "Not enough gems!", Resource.Drawable.iconsmall, null);
            }
        }

        /// <summary>
        /// heroShop is null until load runs, so calls made before then do nothing.
        /// </summary>
        public void setHeroId(int newHeroID)
        {
            if (heroShop != null)
            {
                heroShop.setTexture(content.Load<Texture2D>("monsters/monster" + newHeroID.ToString()));
            }
        }

        /// <summary>
        /// Only an unlocked monster can be chosen. Its 1-based number is saved as
        /// "game{save}monster" and sent to both the map screen and this screen's preview, so the
        /// two stay in step.
        /// </summary>
        private void switchMonster(object sender, TouchEventArgs e)
        {
            if (!currentMonsterLocked)
            {
                int index = (shopUI.getControl("selectMonster") as UICarousel).getSelectedCardIndex() + 1;

                gameSettings.AddOrUpdateValue("game" + MonsterUpAdventures.currentSavedGame.ToString() + "monster", index, Game.Activity);
                gameSettings.saveSettings();
                (currentManager.getScreen("mapScreen") as mapScreen).setHeroId(index);
                setHeroId(index);

                AlertCenter.Default.PostMessage("Shop", "Monster changed!", Resource.Drawable.iconsmall, null);
            }
        }
        /// <summary>
        /// Empty handler on the monster carousel's Released event; releasing a card does nothing
        /// here.
        /// </summary>
        private void allowClick(object sender, TouchEventArgs e)
        {
        }
        /// <summary>
        /// Reads the lock flag for the selected card's id and updates the UI to match. Locked shows
        /// the locked selector frame and only the unlock button; unlocked shows the normal frame
        /// and only the select button. It is also used as the carousel's card-changed handler.
        /// </summary>
        private void checkIfLocked(object sender)
        {
            carouselCard card = (shopUI.getControl("selectMonster") as UICarousel).getSelectedCard();
            int id = card.getId();
            currentMonsterLocked = monsterLocked[id];

            (shopUI.getControl("selectMonster") as UICarousel).setTexture(currentMonsterLocked ? cardSelectorLocked : cardSelector);
            (shopUI.getControl("select") as UIbutton).setVisible(!currentMonsterLocked);
            (shopUI.getControl("unlock") as UIbutton).setVisible(currentMonsterLocked);
            (shopUI.getControl("select") as UIbutton).enable(!currentMonsterLocked);
            (shopUI.getControl("unlock") as UIbutton).enable(currentMonsterLocked);
        }
        /// <summary>
        /// Drawn in three passes: background, gem counters, power button texture and hero in one
        /// batch; then the UI controls; then, if the selected monster is locked, a price tag in a
        /// last batch so it sits on top of the carousel.
        /// </summary>
        public override void draw(GameTime gameTime)
        {
            currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
            currentManager.getSpriteBatch().Draw(background, Vector2.Zero, Color.White);

            int monster = (shopUI.getControl("selectMonster") as UICarousel).getSelectedCardIndex() + 1;

            float xOffset = 0f;

            // With the store enabled, the gem counters move 120 pixels to the right.
            if (General._isStoreEnabled)
            {
                xOffset = 120f;
            }
            // Only the left eighth of each jewel texture is drawn.
            currentManager.getSpriteBatch().Draw(diamond, new Vector2(190 + xOffset, 550), new Rectangle(0, 0, (int)(diamond.Width / 8f), diamond.Height), Color.White);
            currentManager.getSpriteBatch().Draw(rubin, new Vector2(190 + xOffset, 600), new Rectangle(0, 0, (int)(rubin.Width / 8f), rubin.Height), Color.White);
            // Each number is drawn in black one pixel up and to the left, then in white, to give a
            // drop shadow.
            currentManager.getSpriteBatch().DrawString(MonsterUpAdventures.spriteFont, MonsterUpAdventures.totalDiamonds.ToString(), new Vector2(249 + xOffset, 564), Color.Black);
            currentManager.getSpriteBatch().DrawString(MonsterUpAdventures.spriteFont, MonsterUpAdventures.totalRubins.ToString(), new Vector2(249 + xOffset, 614), Color.Black);
            currentManager.getSpriteBatch().DrawString(MonsterUpAdventures.spriteFont, MonsterUpAdventures.totalDiamonds.ToString(), new Vector2(250 + xOffset, 565), Color.White);
            currentManager.getSpriteBatch().DrawString(MonsterUpAdventures.spriteFont, MonsterUpAdventures.totalRubins.ToString(), new Vector2(250 + xOffset, 615), Color.White);

            (shopUI.getControl("specialpower") as UIbutton).setTexture(monsterPowers[monster - 1]);
            heroShop.draw(ref MonsterUpAdventures.spriteBatch);

            currentManager.getSpriteBatch().End();

            shopUI.draw(currentManager.getSpriteBatch(), MonsterUpAdventures.globalTransformation);

            // The unlock button is visible only when the selected monster is locked, so the price
            // tag appears just for locked monsters. Its numbers use the same n × 200 and n × 15
            // formula as unlockMonster.
            if ((shopUI.getControl("unlock") as UIbutton).isVisible())
            {
                currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
                Vector2 priceTagPos = (shopUI.getControl("selectMonster") as UICarousel).getPosition() + new Vector2(200, 150);
                currentManager.getSpriteBatch().Draw(priceTag, priceTagPos, Color.White);
                currentManager.getSpriteBatch().DrawString(sf, (monster * 200).ToString(), priceTagPos + new Vector2(68, 8), Color.White);
                currentManager.getSpriteBatch().DrawString(sf, (monster * 15).ToString(), priceTagPos + new Vector2(68, 38), Color.White);            
            
                currentManager.getSpriteBatch().End();            
            }
            base.draw(gameTime);
        }
        /// <summary>
        /// The carousels are updated directly as well as through shopUI.update. The IAP carousel
        /// exists only when the store is enabled, so it is updated only then.
        /// </summary>
        public override void update(GameTime gameTime)
        {
            shopUI.update();
            (shopUI.getControl("selectMonster") as UICarousel).update();
            if (General._isStoreEnabled)
            {
                (shopUI.getControl("IAPCards") as UICarousel).update();
            }
            heroShop.update(gameTime);
            base.update(gameTime);
        }
        /// <summary>
        /// Back slides right to the map screen and resets that screen's next level, scroll and
        /// gestures.
        /// </summary>
        public override void handleBackButton()
        {
            currentManager.setScreenEffect(screenManager.transition.moveRight);
            currentManager.switchToScreen("mapScreen", true);
            (currentManager.getScreen("mapScreen") as mapScreen).goToNextLevel();
            (currentManager.getScreen("mapScreen") as mapScreen).resetScroll();
            (currentManager.getScreen("mapScreen") as mapScreen).resetGestures(this);
        }
    }
}
