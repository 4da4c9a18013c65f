/*
 * Shows the main menu: a best-score label above a column of buttons, each tied by name to the
 * screen it opens. The constructor lays the buttons out once. Active resets them, enables their
 * gestures and refreshes the score text each time the menu appears. Update passes the frame's
 * gestures to each button and switches to the screen of the first one found pressed, while the
 * phone's Back key opens the exit confirmation.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Lode_Runner
{
    // Главное меню
    public class MainMenuScreen : IScreen
    {
        private const int BUTTON_WIDTH = 288;
        private const int BUTTON_HEIGHT = 96;
        private const int TOP_BORDER = 96;

        private Settings settings;
        private ScreenManager screenManager;
        /// <summary>
        /// Must hold a control for every key in screenNames, because the constructor and Update
        /// look buttons up by those keys.
        /// </summary>
        private Dictionary<string, Control> buttons;
        // Экран, который открывает каждая кнопка
        private Dictionary<string, string> screenNames;
        private string exitConfirmationScreenName;
        private Label bestScore;
        private Audio sounds;
        private Rectangle screenRect;
        private List<GestureSample> gestures;

        public MainMenuScreen(Settings settings, ScreenManager screenManager, string levelSelectScreenName, string loadScreenName,
                              string helpScreenName, string settingsScreenName, string exitConfirmationScreenName, string aboutScreenName,
                              Rectangle screenRect, Dictionary<string, Control> buttons, Label bestScore, Audio sounds,
                              AnimatedTextures textures, GameScreen gameScreen)
        {
            this.settings = settings;
            this.screenManager = screenManager;
            this.buttons = buttons;
            this.exitConfirmationScreenName = exitConfirmationScreenName;
            this.bestScore = bestScore;
            this.sounds = sounds;
            this.screenRect = screenRect;
            this.gestures = new List<GestureSample>(5);
            this.screenNames = new Dictionary<string, string>();
            screenNames.Add("Play", levelSelectScreenName);
            screenNames.Add("Settings", settingsScreenName);
            screenNames.Add("Help", helpScreenName);
            screenNames.Add("About", aboutScreenName);
            screenNames.Add("Exit", exitConfirmationScreenName);

            // The label is centred horizontally in the middle of the top band above the buttons.
            bestScore.Position(new Point(screenRect.Center.X, TOP_BORDER / 2), PositionType.Centr);

            // Кнопки в столбец под надписью с рекордом
            int unit = (screenRect.Height - TOP_BORDER) / screenNames.Count;
            // The area below TOP_BORDER is split into equal slots, one per button, and each button
            // is centred in its slot in key order. On a 720-pixel-high screen, a slot is (720 -
            // 96) / 5 = 124 pixels and each button starts 14 pixels into it.
            int i = 0;
            foreach (string name in screenNames.Keys)
            {
                buttons[name].Placement = new Rectangle(screenRect.Center.X - BUTTON_WIDTH / 2,
                                                    TOP_BORDER + unit * i + (unit - BUTTON_HEIGHT) / 2, BUTTON_WIDTH, BUTTON_HEIGHT);
                i++;
            }
        }

        public void Active(params object[] data)
        {
            // Starts from None and adds each button's gestures, replacing whatever the previous
            // screen enabled.
            TouchPanel.EnabledGestures = GestureType.None;
            foreach (KeyValuePair<string, Control> pair in buttons)
            {
                // Each button is reset whenever the menu reappears.
                pair.Value.Reset();
                TouchPanel.EnabledGestures |= pair.Value.Gestures();
            }
            // The high score is shown as eight zero-padded digits.
            bestScore.Value = "Best score: " + String.Format("{0:00000000}", settings.HighScore);
            sounds.Reset();
        }

        public void Update(GameTime gameTime)
        {
            // Back opens the exit confirmation instead of closing at once.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                screenManager.SetCurrentScreen(exitConfirmationScreenName);
                return;
            }
            gestures.Clear();
            while (TouchPanel.IsGestureAvailable)
                gestures.Add(TouchPanel.ReadGesture());
            bestScore.Update(gameTime);
            foreach (KeyValuePair<string, Control> pair in buttons)
            {
                // Every button receives the same list by ref.
                pair.Value.Update(gameTime, ref gestures);
                // A State of 1 counts as a press. The first such button switches screens, and the
                // buttons after it are not updated this frame.
                if (pair.Value.State == 1)
                {
                    screenManager.SetCurrentScreen(screenNames[pair.Key]);
                    return;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (KeyValuePair<string, Control> pair in buttons)
            {
                // All buttons and the label are drawn at full alpha, 255.
                pair.Value.Draw(spriteBatch, screenRect, 255);
            }
            bestScore.Draw(spriteBatch, screenRect, 255);
        }
    }
}
