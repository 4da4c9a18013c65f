/*
 * Runs the settings screen: check boxes for sound, vibration and a game-data reset, each with a
 * caption, plus a back button. The constructor lays out the controls and loads the check boxes
 * from Settings. Active reloads them on every visit. Update drains the frame's gestures, copies
 * check-box changes into Settings and gives feedback when an option is switched on. On back it
 * clears the scores if reset is ticked, then saves and leaves. Settings.Save is called only on
 * back, so the changes stay in memory until the screen is left.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;

namespace Lode_Runner
{
    public class SettingsScreen : IScreen
    {
        /// <summary>
        /// Check boxes are 150 pixels square. VIBRO_ON_TIME is the length of the test buzz in
        /// milliseconds.
        /// </summary>
        const int TOP_BORDER = 96, CHECK_HEIGHT = 150, CHECK_WIDTH = 150, BACK_BUTTON_HEIGHT = 75, 
                  BACK_BUTTON_WIDTH = 152,VIBRO_ON_TIME = 300;
        int backgroundFrameIndex;
        AnimatedTextures textures;
        ScreenManager screenManager;
        Button back;
        Label label;
        Rectangle screenRect;
        List<GestureSample> gestures;
        Rectangle topBorderRect;
        string backGroundAnimationName, backGroundTextureName;
        SpriteFont font;
        int fontSize;
        Settings settings;
        CheckBox sound, vibro, reset;
        Audio sounds;
        Label resetInfo;
        List<Control> labels;

        public SettingsScreen(AnimatedTextures textures
                              , ScreenManager screenManager
                              , Button back
                              , Label label
                              , Rectangle screenRect
                              , SpriteFont font
                              , int fontSize
                              , SpriteFont captionFont
                              , int captionFontSize
                              , string backGroundTextureName
                              , string backGroundAnimationName
                              , CheckBox sound
                              , CheckBox vibro
                              , CheckBox reset
                              , Settings settings
                              , Audio sounds)
        {
            this.sounds = sounds;
            this.settings = settings;
            this.font = font;
            this.fontSize = fontSize;
            this.backGroundAnimationName = backGroundAnimationName;
            this.backGroundTextureName = backGroundTextureName;
            this.backgroundFrameIndex = -1;
            // Looked up once; Draw reuses this frame index unchanged.
            this.backgroundFrameIndex = textures.GetFrameIndex(-1, backGroundTextureName, backGroundAnimationName, ref backgroundFrameIndex);
            this.topBorderRect = new Rectangle(0, 0, screenRect.Width, TOP_BORDER);
            this.gestures = new List<GestureSample>();
            this.textures = textures;
            this.screenManager = screenManager;
            this.back = back;
            this.label = label;
            this.screenRect = screenRect;
            this.label.Position(new Point(screenRect.Center.X - 76, 48), PositionType.Centr);
            this.back.Placement = new Rectangle(screenRect.Width - BACK_BUTTON_WIDTH, 11, BACK_BUTTON_WIDTH, BACK_BUTTON_HEIGHT);
            this.sound = sound;
            // All three boxes share a top of Height/2 - 75, which is 165 on a screen 480 tall. The
            // sound box sits 40 pixels from the left edge.
            this.sound.Placement = new Rectangle(40, screenRect.Height / 2 - BACK_BUTTON_HEIGHT, CHECK_HEIGHT, CHECK_WIDTH);
            this.sound.Value = this.settings.SoundOn;
            this.sound.Reset();
            this.vibro = vibro;
            // The vibration box starts 75 pixels left of the horizontal centre.
            this.vibro.Placement = new Rectangle(screenRect.Width/2 - BACK_BUTTON_HEIGHT, screenRect.Height / 2 - BACK_BUTTON_HEIGHT, CHECK_HEIGHT, CHECK_WIDTH);
            this.vibro.Value = this.settings.VibroOn;
            this.vibro.Reset();
            this.reset = reset;
            // The reset box ends 40 pixels before the x where the back button begins.
            this.reset.Placement = new Rectangle(screenRect.Width - BACK_BUTTON_WIDTH - 40, screenRect.Height / 2 - BACK_BUTTON_HEIGHT, CHECK_HEIGHT, CHECK_WIDTH);
            // Reset always starts unticked and is never loaded from Settings.
            this.reset.Value = false;
            this.reset.Reset();

            // The captions are stored as Controls so that Update and Draw can loop over them.
            this.labels = new List<Control>();
            Label l;
            this.labels.Add(l = new Label(font, fontSize, "Sound"));
            // Each caption sits 20 pixels below Height/2 + 75, under its box; this caption is
            // shifted 20 pixels right of its box.
            l.Placement = new Rectangle(60, screenRect.Height / 2 + BACK_BUTTON_HEIGHT + 20, CHECK_HEIGHT, CHECK_WIDTH);
            this.labels.Add(l = new Label(font, fontSize, "Vibration"));
            l.Placement = new Rectangle(screenRect.Width / 2 - BACK_BUTTON_HEIGHT, screenRect.Height / 2 + BACK_BUTTON_HEIGHT + 20, CHECK_HEIGHT, CHECK_WIDTH);
            this.labels.Add(l = new Label(font, fontSize, "Reset game\n      data"));
            l.Placement = new Rectangle(screenRect.Width - BACK_BUTTON_WIDTH - 55, screenRect.Height / 2 + BACK_BUTTON_HEIGHT + 20, CHECK_HEIGHT, CHECK_WIDTH);
            // Drawn only while the reset box is ticked.
            this.resetInfo = new Label(captionFont, captionFontSize, @"* When you get back, all game data will be droped!");
            // Centred horizontally; its y is fontSize/2 + 15 pixels above the bottom edge.
            this.resetInfo.Position(new Point(screenRect.Width/2, screenRect.Height - fontSize/2 - 15), PositionType.Centr);
        }

        public void Active(params object[] data)
        {
            this.back.Reset();
            // The boxes reload from Settings on each visit, and reset is cleared, so a choice left
            // from an earlier visit is thrown away.
            this.vibro.Value = this.settings.VibroOn;
            this.vibro.Reset();
            this.sound.Value = this.settings.SoundOn;
            this.sound.Reset();
            this.reset.Value = false;
            this.reset.Reset();
            // The enabled gestures are the union of the vibration box's and the back button's
            // types.
            TouchPanel.EnabledGestures = this.vibro.Gestures() | this.back.Gestures();
        }

        public void Update(GameTime gameTime)
        {
            this.gestures.Clear();
            while (TouchPanel.IsGestureAvailable)
            {
                this.gestures.Add(TouchPanel.ReadGesture());
            }
            this.back.Update(gameTime, ref this.gestures);
            // The reset box's State here is from the previous frame, because reset is updated at
            // the end of Update.
            if (this.back.State == 1 || GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                if (this.reset.State == 1)
                {
                    // Clears the high score and unlocked levels in memory; the Save call below
                    // stores them along with the sound and vibration flags.
                    this.settings.HighScore = 0;
                    this.settings.LevelsUnlocked = 0;
                }
                this.settings.Save();
                this.screenManager.SetPreviousScreen();
            }

            foreach (Control c in labels)
            {
                c.Update(gameTime, ref this.gestures);
            }
            this.vibro.Update(gameTime, ref this.gestures);
            // Comparing the box with the stored flag finds the frame where the box flips. The buzz
            // then runs once rather than every frame.
            if (this.vibro.State == 1 && this.settings.VibroOn == false)
            {
                this.settings.VibroOn = true;
                // A 300 ms buzz lets the player feel that vibration is now on.
                Microsoft.Devices.VibrateController.Default.Start(TimeSpan.FromMilliseconds(VIBRO_ON_TIME));
            }
            if (this.vibro.State == 0 && this.settings.VibroOn == true)
                this.settings.VibroOn = false;

            this.sound.Update(gameTime, ref this.gestures);
            if (this.sound.State == 1 && this.settings.SoundOn == false)
            {
                this.settings.SoundOn = true;
                // Plays the sound named "Exit" as feedback that sound is now on.
                this.sounds.Play("Exit");
            }
            if (this.sound.State == 0 && this.settings.SoundOn == true)
            {
                this.settings.SoundOn = false;
                // Sound is off: Settings is updated and the audio object is reset.
                this.sounds.Reset();
            }

            this.reset.Update(gameTime, ref this.gestures);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            textures.Draw(spriteBatch, this.topBorderRect, this.backGroundTextureName, this.backGroundAnimationName, this.backgroundFrameIndex, 255);
            back.Draw(spriteBatch, this.screenRect, 255);
            label.Draw(spriteBatch, this.screenRect, 255);
            this.sound.Draw(spriteBatch, screenRect, 255);
            this.vibro.Draw(spriteBatch, screenRect, 255);
            this.reset.Draw(spriteBatch, screenRect, 255);
            foreach (Control c in labels)
            {
                c.Draw(spriteBatch, screenRect, 255);
            }
            // The warning appears only while the data reset is ticked and pending.
            if (reset.State == 1)
            {
                this.resetInfo.Draw(spriteBatch, screenRect, 255);
            }
        }
    }
}
