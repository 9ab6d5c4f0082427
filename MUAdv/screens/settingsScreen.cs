/*
 * Shows the game's settings screen and keeps it in sync with the stored settings. load builds the
 * whole UI: a volume trackbar, four icon buttons, and a switch checkbox laid at the same spot as
 * each icon. It then sets every control from gameSettings, with defaults of true for the switches
 * and 0.5 for volume. Event handlers from the UI write each change back through
 * gameSettings.AddOrUpdateValue and apply it to playback where needed. The back button saves the
 * volume and hands control to a new main menu screen. load must run before update, draw or any
 * handler, because settingsUI only exists once load has created it.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Android.Provider;
using Engine;

namespace MUAdv.screens
{
    /// <summary>
    /// Screen subclass whose controls and handlers all work through the single settingsUI built in
    /// load.
    /// </summary>
    class settingsScreen : screen
    {
        public settingsScreen(ref SpriteBatch sb, ContentManager cm)
            : base(cm)
        {
            // Sets this screen's name in its base screen.
            screenName = "settings";
        }

        /// <summary>
        /// Menu backdrop, loaded in load and drawn first in every frame.
        /// </summary>
        Texture2D background;

        /// <summary>
        /// Holds all controls by string key; the handlers look controls up by these keys and cast
        /// them, so a renamed key must change in every place it is used.
        /// </summary>
        UserInterface.UI settingsUI;

        public override void handleBackButton()
        {
            // The knob position is written before leaving, so a drag that ends with the back
            // button is still stored.
            doSaveVolume();
            currentManager.setScreenEffect(screenManager.transition.moveRight);
            // A new main menu screen is built and added on each back press, then switched to by
            // its name "mainMenu".
            currentManager.addScreen(new mainMenuScreen(ref MonsterUpAdventures.spriteBatch, MonsterUpAdventures.cm));
            currentManager.switchToScreen("mainMenu", true);
        }

        public override void load()
        {
            background = content.Load<Texture2D>("backgrounds/menu");
            settingsUI = new UserInterface.UI();
            Texture2D checkBoxOff = content.Load<Texture2D>("buttons/switchoff");
            Texture2D checkBoxOn = content.Load<Texture2D>("buttons/switchon");
            Texture2D musicIcon = content.Load<Texture2D>("buttons/music");
            Texture2D soundsIcon = content.Load<Texture2D>("buttons/sound");
            Texture2D vibrationIcon = content.Load<Texture2D>("buttons/vibration");
            Texture2D dynamicIcon = content.Load<Texture2D>("buttons/dynamic");

            // Sets the "3d" setting to false and saves it each time the screen loads, whatever was
            // stored before.
            gameSettings.AddOrUpdateValue("3d", false, Game.Activity);
            gameSettings.saveSettings();

            // Volume trackbar at (100, 80). Moved changes the volume while dragging and Released
            // stores it.
            settingsUI.addControl("volume", new UserInterface.UI.UItrackbar(new Vector2(100, 80), content.Load<Texture2D>("buttons/volume"), content.Load<Texture2D>("buttons/volumeknob"), Color.White, 1f, 1f));
            (settingsUI.getControl("volume") as UserInterface.UI.UItrackbar).Moved += new UserInterface.UI.control.MovedEventHandler(changeVolume);
            (settingsUI.getControl("volume") as UserInterface.UI.UItrackbar).Released += new UserInterface.UI.control.ReleasedEventHandler(saveVolume);

            // Each icon button is placed at the same position as its switch checkbox added below
            // (y = 100 + 100·n: 200, 300, 400, 500). It uses the same texture for both states, so
            // it does not change look when pressed.
            settingsUI.addControl("musicB", new UserInterface.UI.UIbutton(new Vector2(100, 200), musicIcon, musicIcon, Color.White, 1f, 1f));
            settingsUI.addControl("soundsB", new UserInterface.UI.UIbutton(new Vector2(100, 300), soundsIcon, soundsIcon, Color.White, 1f, 1f));
            settingsUI.addControl("vibrationB", new UserInterface.UI.UIbutton(new Vector2(100, 400), vibrationIcon, vibrationIcon, Color.White, 1f, 1f));
            settingsUI.addControl("dynamicB", new UserInterface.UI.UIbutton(new Vector2(100, 500), dynamicIcon, dynamicIcon, Color.White, 1f, 1f));

            (settingsUI.getControl("musicB") as UserInterface.UI.UIbutton).setSoundEffect(ref MonsterUpAdventures.switchClickSfx);
            (settingsUI.getControl("soundsB") as UserInterface.UI.UIbutton).setSoundEffect(ref MonsterUpAdventures.switchClickSfx);
            (settingsUI.getControl("vibrationB") as UserInterface.UI.UIbutton).setSoundEffect(ref MonsterUpAdventures.switchClickSfx);
            (settingsUI.getControl("dynamicB") as UserInterface.UI.UIbutton).setSoundEffect(ref MonsterUpAdventures.switchClickSfx);

            // switches

            settingsUI.addControl("music", new UserInterface.UI.UIcheckBox(new Vector2(100, 200), checkBoxOff, checkBoxOn, Color.White, 1f, 1f));
            // Switches share the off/on textures loaded above and sit over the matching icon
            // buttons.
            settingsUI.addControl("sounds", new UserInterface.UI.UIcheckBox(new Vector2(100, 300), checkBoxOff, checkBoxOn, Color.White, 1f, 1f));
            settingsUI.addControl("vibration", new UserInterface.UI.UIcheckBox(new Vector2(100, 400), checkBoxOff, checkBoxOn, Color.White, 1f, 1f));
            settingsUI.addControl("dynamic", new UserInterface.UI.UIcheckBox(new Vector2(100, 500), checkBoxOff, checkBoxOn, Color.White, 1f, 1f));

            (settingsUI.getControl("musicB") as UserInterface.UI.UIbutton).setPushEffect(0f);
            (settingsUI.getControl("soundsB") as UserInterface.UI.UIbutton).setPushEffect(0f);
            (settingsUI.getControl("vibrationB") as UserInterface.UI.UIbutton).setPushEffect(0f);
            (settingsUI.getControl("dynamicB") as UserInterface.UI.UIbutton).setPushEffect(0f);

            (settingsUI.getControl("music") as UserInterface.UI.UIcheckBox).setPushEffect(0f);
            (settingsUI.getControl("sounds") as UserInterface.UI.UIcheckBox).setPushEffect(0f);
            (settingsUI.getControl("vibration") as UserInterface.UI.UIcheckBox).setPushEffect(0f);
            (settingsUI.getControl("dynamic") as UserInterface.UI.UIcheckBox).setPushEffect(0f);

            (settingsUI.getControl("music") as UserInterface.UI.UIcheckBox).Clicked += new UserInterface.UI.control.ClickedEventHandler(musicClicked);
            (settingsUI.getControl("sounds") as UserInterface.UI.UIcheckBox).Clicked += new UserInterface.UI.control.ClickedEventHandler(soundsClicked);
            (settingsUI.getControl("vibration") as UserInterface.UI.UIcheckBox).Clicked += new UserInterface.UI.control.ClickedEventHandler(vibrationClicked);
            (settingsUI.getControl("dynamic") as UserInterface.UI.UIcheckBox).Clicked += new UserInterface.UI.control.ClickedEventHandler(dynamicClicked);

            (settingsUI.getControl("music") as UserInterface.UI.UIcheckBox).setCheck(gameSettings.GetValueOrDefault<bool>("music", true, Game.Activity));
            (settingsUI.getControl("sounds") as UserInterface.UI.UIcheckBox).setCheck(gameSettings.GetValueOrDefault<bool>("sounds", true, Game.Activity));
            (settingsUI.getControl("vibration") as UserInterface.UI.UIcheckBox).setCheck(gameSettings.GetValueOrDefault<bool>("vibration", true, Game.Activity));
            (settingsUI.getControl("dynamic") as UserInterface.UI.UIcheckBox).setCheck(gameSettings.GetValueOrDefault<bool>("dynamic", true, Game.Activity));

            (settingsUI.getControl("volume") as UserInterface.UI.UItrackbar).setNumber(gameSettings.GetValueOrDefault<float>("volume", 0.5f, Game.Activity));

            // Applies the stored volume straight away, so playback matches the knob before the
            // player touches it; with no stored value the knob and volume start at 0.5.
            General.setVolume((settingsUI.getControl("volume") as UserInterface.UI.UItrackbar).getNumber());

            // Set only after every control is built and filled.
            loaded = true;
        }

        /// <summary>
        /// Applies the knob value live on each move without storing it; saveVolume stores it when
        /// the knob is released.
        /// </summary>
        private void changeVolume(object sender, UserInterface.TouchEventArgs e)
        {
            General.setVolume((settingsUI.getControl("volume") as UserInterface.UI.UItrackbar).getNumber());
        }

        private void saveVolume(object sender, UserInterface.TouchEventArgs e)
        {
            doSaveVolume();
        }

        /// <summary>
        /// Writes the current knob value under the "volume" key, which load and musicClicked read
        /// back.
        /// </summary>
        private void doSaveVolume()
        {
            float volume = (settingsUI.getControl("volume") as UserInterface.UI.UItrackbar).getNumber();
            gameSettings.AddOrUpdateValue("volume", volume, Game.Activity);
        }

        /// <summary>
        /// The checkbox has already toggled when Clicked fires, so isChecked gives the new state to
        /// store and act on.
        /// </summary>
        private void musicClicked(object sender, UserInterface.TouchEventArgs e)
        {
            gameSettings.AddOrUpdateValue("music", (settingsUI.getControl("music") as UserInterface.UI.UIcheckBox).isChecked(), Game.Activity);
            if ((settingsUI.getControl("music") as UserInterface.UI.UIcheckBox).isChecked())
            {
                // Turning music on starts the menu song again and applies the stored volume, not
                // the volume in force before the song stopped.
                General.startPlayingSong(MonsterUpAdventures.menuMusic);
                General.setVolume(gameSettings.GetValueOrDefault<float>("volume", 0.5f, Game.Activity));
            }
            else
            {
                // Turning music off stops playback outright.
                General.stopPlayingSong();
            }
        }

        private void soundsClicked(object sender, UserInterface.TouchEventArgs e)
        {
            gameSettings.AddOrUpdateValue("sounds", (settingsUI.getControl("sounds") as UserInterface.UI.UIcheckBox).isChecked(), Game.Activity);
            // Unlike the music handler, this one also calls saveSettings after updating the value.
            gameSettings.saveSettings();
            // UI.sounds is static, so this switch mutes or unmutes sounds for every UI instance,
            // not just this screen.
            UserInterface.UI.sounds = (settingsUI.getControl("sounds") as UserInterface.UI.UIcheckBox).isChecked();
        }

        private void vibrationClicked(object sender, UserInterface.TouchEventArgs e)
        {
            // Only stores the flag; this screen takes no other action for vibration.
            gameSettings.AddOrUpdateValue("vibration", (settingsUI.getControl("vibration") as UserInterface.UI.UIcheckBox).isChecked(), Game.Activity);
            gameSettings.saveSettings();
        }

        private void dynamicClicked(object sender, UserInterface.TouchEventArgs e)
        {
            // Only stores the flag and saves it, like vibration.
            gameSettings.AddOrUpdateValue("dynamic", (settingsUI.getControl("dynamic") as UserInterface.UI.UIcheckBox).isChecked(), Game.Activity);
            gameSettings.saveSettings();
        }

        public override void draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Background and news text share one batch under the global transformation matrix. The
            // controls are drawn afterwards so they appear on top of the backdrop.
            currentManager.getSpriteBatch().Begin(SpriteSortMode.Deferred, null, null, null, null, null, MonsterUpAdventures.globalTransformation);
            currentManager.getSpriteBatch().Draw(background, Vector2.Zero, Color.White);
            General.drawNewsString(currentManager.getSpriteBatch(), MonsterUpAdventures.spriteFont, 20f, Color.White);
            currentManager.getSpriteBatch().End();

            // The UI is given the same matrix, so its drawing matches the scaled background.
            settingsUI.draw(currentManager.getSpriteBatch(), MonsterUpAdventures.globalTransformation);

            base.draw(gameTime);
        }

        /// <summary>
        /// Adds nothing to the base init; all setup is done in load.
        /// </summary>
        public override void init()
        {
            base.init();
        }

        public override void update(GameTime gameTime)
        {
            // Polling the UI here is what raises the Moved, Released and Clicked events that run
            // the handlers above.
            settingsUI.update();
            base.update(gameTime);
        }

    }
}
