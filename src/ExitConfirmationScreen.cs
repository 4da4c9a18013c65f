/*
 * Asks whether to quit the game by showing a centered message with "No" and "Yes" buttons below
 * it. The constructor fixes the layout once. Active resets the buttons and enables only the
 * gestures they accept. Update drains the touch queue each frame and passes it to every button.
 * "Yes" or the hardware Back button sets the screen manager's exit flag, and "No" returns to the
 * previous screen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Lode_Runner
{
    public class ExitConfirmationScreen:IScreen
    {
        private const int BUTTON_WIDTH = 288;
        private const int BUTTON_HEIGHT = 96;
        private const int SPACE_BETWEEN_BUTTONS = 100;
        private const int SPACE_BETWEEN_BUTTONS_AND_LABEL = 100;

        private ScreenManager screenManager;
        private List<GestureSample> gestures;
        private Dictionary<string, Control> buttons;
        private Label message;
        private Rectangle screenRect;

        public ExitConfirmationScreen(ScreenManager screenManager, Dictionary<string,Control> buttons, Label message,
                                        Rectangle screenRect)
        {
            this.screenManager = screenManager;
            this.message = message;
            this.buttons = buttons;
            this.screenRect = screenRect;
            this.gestures = new List<GestureSample>(5);

            // The message is centered 50 pixels above the screen center. Its LabelRect bottom is
            // then used to place the buttons, so this call must come before the button placement.
            message.Position(new Point(screenRect.Center.X, screenRect.Center.Y - 50), PositionType.Centr);

            // The two buttons sit side by side around the screen center, with a gap of
            // SPACE_BETWEEN_BUTTONS between them. On an 800-pixel-wide screen "No" starts at 400 -
            // 50 - 288 = 62 and "Yes" at 400 + 50 = 450. The dictionary must contain both keys, or
            // the indexer throws KeyNotFoundException.
            buttons["No"].Placement = new Rectangle(screenRect.Center.X - SPACE_BETWEEN_BUTTONS/2 - BUTTON_WIDTH, message.LabelRect.Bottom + SPACE_BETWEEN_BUTTONS_AND_LABEL, BUTTON_WIDTH, BUTTON_HEIGHT);
            buttons["Yes"].Placement = new Rectangle(screenRect.Center.X + SPACE_BETWEEN_BUTTONS / 2, message.LabelRect.Bottom + SPACE_BETWEEN_BUTTONS_AND_LABEL, BUTTON_WIDTH, BUTTON_HEIGHT);
            
        }

        public void Active(params object[] data)
        {
            TouchPanel.EnabledGestures = GestureType.None;
            foreach (KeyValuePair<string, Control> pair in buttons)
            {
                pair.Value.Reset();
                // The gestures are ORed together, so the touch panel reports only the union of
                // what the buttons accept.
                TouchPanel.EnabledGestures |= pair.Value.Gestures();
            }
        }
        public void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                screenManager.ExitGame = true;
                return;
            }
            // The gesture list is rebuilt every frame and shared with every button by ref.
            gestures.Clear();
            while (TouchPanel.IsGestureAvailable)
                gestures.Add(TouchPanel.ReadGesture());
            message.Update(gameTime);
            foreach (KeyValuePair<string,Control> item in buttons)
            {
                item.Value.Update(gameTime, ref gestures);
                if (item.Value.State == 1 && item.Key == "Yes")
                {
                    screenManager.ExitGame = true;
                    return;
                }
                // No return follows this branch, so any remaining buttons are still updated in
                // this frame after the switch back.
                if (item.Value.State == 1 && item.Key == "No")
                {
                    screenManager.SetPreviousScreen();
                }
            }
        }
        

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (KeyValuePair<string,Control> item in buttons)
            {
                item.Value.Draw(spriteBatch, screenRect,255);
            }
            
            message.Draw(spriteBatch, screenRect, 255);
        }
    }
}
