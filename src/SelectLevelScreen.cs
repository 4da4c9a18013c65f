/*
 * Lets the player pick a level from a grid of numbered buttons. The grid scrolls vertically
 * beneath a header with a title and a back button. The constructor builds one button for each of
 * settings.LevelsCount levels, disables those past settings.LevelsUnlocked and computes the grid's
 * bottom edge for the scroll limits. Active refreshes the enabled flags from settings. Update
 * applies drag scrolling, and when an enabled button is pressed it sends that button's index to
 * the screen manager and switches to the game screen.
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
    public class SelectLevelScreen:IScreen
    {
        private const int TOP_BORDER = 96;
        /// <summary>
        /// parameters of textures of button level
        /// </summary>

        private const int BUTTON_WIDTH = 96;
        private const int BUTTON_HEIGHT = 96;
        private const int SPACE_BETWEEN_BUTTONS = 20;

        private const int BACK_BUTTON_HEIGHT = 75;
        private const int BACK_BUTTON_WIDTH = 152;
        //целое хранит индекс текущего кадра анимации фона
        private int backgroundFrameIndex;
        //текущее смещение поля кнопок уровней
        private Point offset;
        //ссылка на набор анимированных текстур
        private AnimatedTextures textures;
        private string btnTextures;
        private string textureNameBtnFree;
        private string textureNameBtnPressed;
        private string textureDisableBtn;
        private ScreenManager screenManager;
        private string gameScreenName;
        private Button back;
        private Label label;
        private Settings settings;
        private Rectangle screenRect;
        private SpriteFont font;

        //хранит серии кнопок уровней
        List<Button> Buttons;
        //для фиксации тачей
        List<GestureSample> gestures;
        private Rectangle topBorderRect;
        private string backGroundAnimationName;
        private string backGroundTextureName;
        private int buttonsSetBottom;

        public SelectLevelScreen(AnimatedTextures textures, string btnTextures, string textureNameBtnFree, string textureNameBtnPressed, string textureDisableBtn,
                                    ScreenManager screenManager, string gameScreenName,
                                    Button back, Label label, Settings settings,
                                    Rectangle screenRect, SpriteFont font, int btnTimeInterval,
                                    string backGroundTextureName, string backGroundAnimationName)
        {
            this.backGroundAnimationName = backGroundAnimationName;
            this.backGroundTextureName = backGroundTextureName;
            backgroundFrameIndex = -1;
            backgroundFrameIndex = textures.GetFrameIndex(-1, backGroundTextureName, backGroundAnimationName, ref backgroundFrameIndex);
            topBorderRect = new Rectangle(0, 0, screenRect.Width, TOP_BORDER);
            gestures = new List<GestureSample>();
            offset = new Point(0, 0);
            this.textures = textures;
            this.btnTextures = btnTextures;
            this.textureNameBtnFree = textureNameBtnFree;
            this.textureNameBtnPressed = textureNameBtnPressed;
            this.textureDisableBtn = textureDisableBtn;
            this.screenManager = screenManager;
            this.gameScreenName = gameScreenName;

            this.back = back;
            this.label = label;
            this.settings = settings;
            this.screenRect = screenRect;
            this.font = font;
            Buttons = new List<Button>(settings.LevelsCount);
            // There are as many columns as 116-pixel cells (button plus gap) fit across the
            // screen, and the full width is then divided evenly among them. A 480-pixel screen
            // gives 4 columns at 120-pixel spacing. A width under 116 gives zero columns, and the
            // next division throws DivideByZeroException.
            int colCount = screenRect.Width / (BUTTON_WIDTH + SPACE_BETWEEN_BUTTONS);
            int deltaX = screenRect.Width / colCount;
            int deltaY = (BUTTON_HEIGHT + SPACE_BETWEEN_BUTTONS);
            Button button = null;
            Rectangle placement = new Rectangle();
            for (int i = 0; i < settings.LevelsCount; i++)
            {
                // Button i goes to column i % colCount and row i / colCount below the header. With
                // 4 columns, i = 5 lands at x = 120, y = 116 + 96 = 212. Button captions start at
                // "0", matching the index.
                placement = new Rectangle(deltaX * (i % colCount), deltaY * (i / colCount) + TOP_BORDER, BUTTON_WIDTH, BUTTON_HEIGHT);
                button = new Button(btnTextures, textureNameBtnFree, textureNameBtnPressed, textureDisableBtn, textures, placement, font, i.ToString(), btnTimeInterval, settings);
                // Levels 0 through LevelsUnlocked inclusive stay enabled.
                if (i > settings.LevelsUnlocked)
                {
                    button.Enabled = 0;
                }
                Buttons.Add(button);
            }
            // A partly filled last row still counts as a row. Ten levels in 4 columns give 3 rows,
            // so the bottom is 3 * 116 + 96 = 444.
            if (settings.LevelsCount % colCount > 0)
            {
                buttonsSetBottom = deltaY * (settings.LevelsCount / colCount + 1) + TOP_BORDER;
            }
            else
            {
                buttonsSetBottom = deltaY * (settings.LevelsCount / colCount) + TOP_BORDER;
            }
            // The title is centered in the strip left of the back button, at (width - 152) / 2.
            label.Position(new Point(screenRect.Center.X - 76, TOP_BORDER / 2), PositionType.Centr);
            back.Placement = new Rectangle(screenRect.Width - BACK_BUTTON_WIDTH, 11,
                    BACK_BUTTON_WIDTH, BACK_BUTTON_HEIGHT);
        }
        public void Active(params object[] data)
        {
            for (int i = 0; i < Buttons.Count; i++)
            {
                Buttons[i].Reset();
                // The flags follow the value of settings.LevelsUnlocked at each activation, not
                // the value at construction.
                if (i <= settings.LevelsUnlocked)
                {
                    Buttons[i].Enabled = 1;
                }
                else
                {
                    Buttons[i].Enabled = 0;
                }
            }
            back.Reset();
            // Buttons[0] must exist, so LevelsCount must be at least one, and its gestures stand
            // for every level button.
            TouchPanel.EnabledGestures = GestureType.FreeDrag | GestureType.Flick | Buttons[0].Gestures();
        }

        public void Update(GameTime gameTime)
        {
            gestures.Clear();
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample touch = TouchPanel.ReadGesture();
                if (touch.GestureType == GestureType.FreeDrag)
                    offset.Y += (int)touch.Delta.Y;
                gestures.Add(touch);
            }
            // This is the same as offset.Y > 0, so the grid cannot be pulled below its starting
            // position.
            if (TOP_BORDER + buttonsSetBottom < TOP_BORDER + buttonsSetBottom + offset.Y)
            {
                offset.Y = 0;
            }
            // When the grid is taller than the area below the header and its bottom rises above
            // the screen's bottom edge, the offset is pinned so that buttonsSetBottom meets that
            // edge.
            if (buttonsSetBottom + offset.Y < screenRect.Height && buttonsSetBottom > screenRect.Height - TOP_BORDER)
            {
                offset.Y = screenRect.Height - buttonsSetBottom;
            }
            back.Update(gameTime, ref gestures);
            if (back.State == 1 || GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
               screenManager.SetPreviousScreen(); 
            }
            for (int i = 0; i < Buttons.Count; i++)
            {
                Buttons[i].Update(gameTime, ref gestures);
                // Offset is written only when it has changed.
                if (Buttons[i].Offset != offset)
                    Buttons[i].Offset = offset;
                // The unlocked check is repeated here in addition to Enabled. The index is sent to
                // the screen manager before the switch, and the loop carries on afterward because
                // nothing returns.
                if (Buttons[i].State == 1 && i <= settings.LevelsUnlocked)
                {
                    this.screenManager.SendData(i);
                    screenManager.SetCurrentScreen(gameScreenName);                  
                }
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (Button item in Buttons)
                item.Draw(spriteBatch, screenRect, 255);
            // The header strip is drawn over the buttons, so buttons scrolled upward disappear
            // beneath it.
            textures.Draw(spriteBatch, topBorderRect, backGroundTextureName, backGroundAnimationName, backgroundFrameIndex, 255);
            back.Draw(spriteBatch, screenRect, 255);
            label.Draw(spriteBatch, screenRect, 255);
        }
    }
}
