/*
 * Pause menu shown over a game, with buttons to continue, restart, save or return to the main
 * menu, and check boxes for sound and vibration tied to Settings. Active stores the GameScreen
 * passed as the first data item so the save action can forward it. It also resets the buttons and
 * syncs both check boxes from settings. Update drains the touches, routes them to the buttons and
 * check boxes, and writes any check box change back to settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Devices;

namespace Lode_Runner
{
    public class StopMenuScreen:IScreen
    {
        private const int BUTTON_WIDTH = 288;
        private const int BUTTON_HEIGHT = 96;
        private const int CHECK_HEIGHT = 100;
        private const int CHECK_WIDTH = 100;
        private const int VIBRO_ON_TIME = 300;

        private List<GestureSample> gestures;
        private ScreenManager screenManager;
        private Rectangle screenRect;
        private Audio sounds;
        private string mainMenuScreenName;
        private string gameScreenName;
        private string exitConfirmationScreenName;
        private string saveScreenName;
        private Dictionary<string,Control> buttons;
        private CheckBox ch_sound;
        private CheckBox ch_vibro;
        private Settings settings;
        private GameScreen gs;
        

        public StopMenuScreen(ScreenManager screenManager, string mainMenuScreenName, string gameScreenName, string saveScreenName, string exitConfirmationScreenName,
                               Rectangle screenRect, Dictionary<string,Control> buttons, Audio sounds, 
                               CheckBox ch_sound, CheckBox ch_vibro,Settings settings)
        {
            this.settings = settings;
            this.ch_vibro = ch_vibro;
            this.ch_sound = ch_sound;
            this.exitConfirmationScreenName = exitConfirmationScreenName;
            this.saveScreenName = saveScreenName;
            this.screenManager = screenManager;
            this.mainMenuScreenName = mainMenuScreenName;
            this.gameScreenName = gameScreenName;
            this.screenRect = screenRect;
            this.sounds = sounds;
            this.buttons = buttons;

            gestures = new List<GestureSample>(5);
            
            // The height is split into one slot for each dictionary entry, and the three named
            // buttons are centered in the first three slots. With a height of 480 and four
            // entries, unit = 120 and the button tops are 12, 132 and 252. Each of these keys must
            // be present.
            int unit = screenRect.Height /  buttons.Count;

            buttons["ContinueGame"].Placement = new Rectangle(screenRect.Center.X - BUTTON_WIDTH / 2,
                                                        unit / 2 - (BUTTON_HEIGHT / 2), BUTTON_WIDTH, BUTTON_HEIGHT); 
            buttons["RestartLevel"].Placement = new Rectangle(screenRect.Center.X - BUTTON_WIDTH / 2,
                                                        unit + unit / 2 - (BUTTON_HEIGHT / 2), BUTTON_WIDTH, BUTTON_HEIGHT);
            buttons["MainMenu"].Placement = new Rectangle(screenRect.Center.X - BUTTON_WIDTH / 2,
                                                        unit * 2 + (unit / 2) - (BUTTON_HEIGHT / 2), BUTTON_WIDTH, BUTTON_HEIGHT);
            // The check boxes stack in the bottom-left corner, with sound at height - 140 and
            // vibration 100 pixels above it.
            ch_sound.Placement = new Rectangle(40, screenRect.Height - CHECK_HEIGHT - 40, CHECK_WIDTH, CHECK_HEIGHT);
            ch_sound.Value = settings.SoundOn;
            ch_sound.Reset();
            ch_vibro.Placement = new Rectangle(40, screenRect.Height - 2 * CHECK_HEIGHT - 40, CHECK_WIDTH, CHECK_HEIGHT);
            ch_vibro.Value = settings.VibroOn;
            ch_vibro.Reset();
        }


        public void Active(params object[] data)
        {
            // An empty data array makes FirstOrDefault return null, which leaves gs null. The cast
            // throws InvalidCastException if the first item is not a GameScreen.
            if (data != null)
            {
                gs = (GameScreen)data.FirstOrDefault();
            }
            TouchPanel.EnabledGestures = GestureType.None;
            foreach (KeyValuePair<string, Control> pair in buttons)
            {
                pair.Value.Reset();
                TouchPanel.EnabledGestures |= pair.Value.Gestures();
            }
            // Both check boxes are reloaded here, so any settings change made while the menu was
            // hidden is shown.
            ch_vibro.Value = settings.VibroOn;
            ch_vibro.Reset();
            ch_sound.Value = settings.SoundOn;
            ch_sound.Reset();
            
        }

        public void Update(GameTime gameTime)
        {
            // The hardware Back button resumes the game instead of leaving it.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                screenManager.SetCurrentScreen(gameScreenName);
                return;
            }
            gestures.Clear();
            while (TouchPanel.IsGestureAvailable)
                gestures.Add(TouchPanel.ReadGesture());
            foreach (KeyValuePair<string,Control> pair in buttons)
            {
                pair.Value.Update(gameTime, ref gestures);
                if (pair.Value.State == 1 && pair.Key == "RestartLevel")
                {
                    // "Restart" is sent before switching to the game screen, and the method
                    // returns at once.
                    this.screenManager.SendData("Restart");
                    screenManager.SetCurrentScreen(gameScreenName);              
                    return;
                }

                if (pair.Value.State == 1 && pair.Key == "ContinueGame")
                {
                    screenManager.SetCurrentScreen(gameScreenName);
                }
                if (pair.Value.State == 1 && pair.Key == "Save")
                {
                    // Forwards the stored game screen to the save screen, together with the tag
                    // "Save" and the value 1.
                    this.screenManager.SendData("Save", gs, 1);
                    screenManager.SetCurrentScreen(saveScreenName);
                }

                if (pair.Value.State == 1 && pair.Key == "MainMenu")
                {
                    screenManager.SetCurrentScreen(mainMenuScreenName);
                }
            }
            ch_vibro.Update(gameTime, ref gestures);
            // Only a mismatch between a check box and its setting triggers anything here.
            // Switching vibration on also gives a 300 ms pulse.
            if (ch_vibro.State == 1 && settings.VibroOn == false)
            {
                settings.VibroOn = true;
                VibrateController.Default.Start(TimeSpan.FromMilliseconds(VIBRO_ON_TIME));
            }
            if (ch_vibro.State == 0 && settings.VibroOn == true)
            {
                settings.VibroOn = false;
            }
            ch_sound.Update(gameTime, ref gestures);
            if (ch_sound.State == 1 && settings.SoundOn == false)
            {
                settings.SoundOn = true;
            }
            if (ch_sound.State == 0 && settings.SoundOn == true)
            {
                settings.SoundOn = false;
                // Turning sound off also resets the audio object.
                sounds.Reset();
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (KeyValuePair<string, Control> pair in buttons)
            {
                pair.Value.Draw(spriteBatch, screenRect, 255);
            }
            ch_sound.Draw(spriteBatch, screenRect,255);
            ch_vibro.Draw(spriteBatch, screenRect, 255);
        }
    }
}
