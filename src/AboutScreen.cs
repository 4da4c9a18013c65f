/*
 * Runs the About screen, which shows a version, author and contact text under a header strip with
 * a title and a back button, and a buy button in trial mode. The constructor fixes the layout
 * once. Active reads the trial flag, places the text to match and resets both buttons. Each frame,
 * Update collects all pending touch gestures into one list and hands it to the controls. It then
 * leaves the screen on the back button or opens the marketplace on the buy button. Draw paints the
 * header first and the controls over it.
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
    public class AboutScreen : IScreen
    {
        /// <summary>
        /// Pixel sizes for the layout. TOP_BORDER is the height of the header strip, and half of it
        /// (48) is the amount the text is raised in trial mode.
        /// </summary>
        const int TOP_BORDER = 96, BACK_BUTTON_HEIGHT = 75, BACK_BUTTON_WIDTH = 152, BUY_BUTTON_HEIGHT = 96, BUY_BUTTON_WIDTH = 288;

        int backgroundFrameIndex;
        Point offset;
        AnimatedTextures textures;
        ScreenManager screenManager;
        Button back, buy;
        Label label;
        Rectangle screenRect;
        SpriteFont font;
        List<GestureSample> gestures;
        Rectangle topBorderRect;
        string backGroundAnimationName, backGroundTextureName;

        public AboutScreen(AnimatedTextures textures
                          , ScreenManager screenManager
                          , Button buy
                          , Button back
                          , Label label
                          , Rectangle screenRect
                          , SpriteFont font
                          , int fontSize
                          , string backGroundTextureName
                          , string backGroundAnimationName
                          , string author
                          , string version
                          , string contact)
        {
            this.backGroundAnimationName = backGroundAnimationName;
            this.backGroundTextureName = backGroundTextureName;
            // The lookup runs only here, so Draw paints the same frame every time: nothing in this
            // class changes backgroundFrameIndex later.
            this.backgroundFrameIndex = -1;
            this.backgroundFrameIndex = textures.GetFrameIndex(-1, backGroundTextureName, backGroundAnimationName, ref backgroundFrameIndex);
            // The header background covers the full width and the top 96 pixels.
            this.topBorderRect = new Rectangle(0, 0, screenRect.Width, TOP_BORDER);
            this.gestures = new List<GestureSample>();
            this.offset = new Point(0, 0);
            this.textures = textures;
            this.screenManager = screenManager;
            this.back = back;
            this.buy = buy;
            this.label = label;
            this.screenRect = screenRect;
            this.font = font;
            // Makes a text of version, a blank line, author and contact, for example "1.0", "",
            // "Name", "mail" on four lines.
            this.about = new Label(font, fontSize, version + "\n\n" + author + '\n' + contact);
            this.about.Position(new Point(screenRect.Center.X, screenRect.Center.Y - TOP_BORDER/2), PositionType.Centr);
            // Centred 76 pixels left of the screen centre, at y = 48, the middle of the 96-pixel
            // header.
            this.label.Position(new Point(screenRect.Center.X - 76, 48), PositionType.Centr);
            // Puts the button in the top-right corner, 11 pixels down; on a screen 480 wide it
            // spans x = 328 to 480.
            this.back.Placement = new Rectangle(screenRect.Width - BACK_BUTTON_WIDTH, 11, BACK_BUTTON_WIDTH, BACK_BUTTON_HEIGHT);
            // Centres the button horizontally, flush with the bottom edge: x = Center.X - 144, y =
            // Height - 96.
            this.buy.Placement = new Rectangle(screenRect.Center.X - BUY_BUTTON_WIDTH/2, screenRect.Height - BUY_BUTTON_HEIGHT, BUY_BUTTON_WIDTH, BUY_BUTTON_HEIGHT);
        }

        /// <summary>
        /// Cached by Active and decides whether the buy button is updated and drawn.
        /// </summary>
        bool trial;
        Label about;

        public void Active(params object[] data)
        {
            // Read again on every activation, so a purchase made since the last visit shows up.
            this.trial = Guide.IsTrialMode;
            if (this.trial == true)
            {
                // In trial mode the text sits 48 pixels above centre, clear of the buy button at
                // the bottom; otherwise it is truly centred.
                this.about.Position(new Point(screenRect.Center.X, screenRect.Center.Y - TOP_BORDER/2), PositionType.Centr);
            }
            else
            {
                this.about.Position(screenRect.Center, PositionType.Centr);
            }
            // Puts both buttons back in their initial state, so a press from an earlier visit is
            // not acted on again.
            this.buy.Reset();
            this.back.Reset();
            // The enabled gesture types come from the back button alone.
            TouchPanel.EnabledGestures = this.back.Gestures();
        }

        public void Update(GameTime gameTime)
        {
            // Clearing first leaves only this frame's gestures in the list; the loop drains the
            // touch queue completely.
            this.gestures.Clear();
            while (TouchPanel.IsGestureAvailable)
            {
                this.gestures.Add(TouchPanel.ReadGesture());
            }
            this.label.Update(gameTime);
            this.about.Update(gameTime);
            // Every control receives the same list by ref, in this order.
            this.back.Update(gameTime, ref this.gestures);
            if (this.trial == true)
            {
                // Outside trial mode the buy button gets no input.
                this.buy.Update(gameTime, ref this.gestures); 
            }


            // Either the on-screen back button or the phone's hardware Back button goes back to
            // the previous screen.
            if (this.back.State == 1 || GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                this.screenManager.SetPreviousScreen();
            }
            if (this.buy.State == 1)
            {
                // Opens the marketplace page for the game through the platform's Guide.
                Guide.ShowMarketplace(PlayerIndex.One);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The header goes first so the back button and the title are drawn on top of it. Every
            // element uses alpha 255, fully opaque.
            textures.Draw(spriteBatch, this.topBorderRect, this.backGroundTextureName, this.backGroundAnimationName, this.backgroundFrameIndex, 255);
            back.Draw(spriteBatch, this.screenRect, 255);
            if (this.trial == true)
            {
                buy.Draw(spriteBatch, this.screenRect, 255);
            }
            label.Draw(spriteBatch, this.screenRect, 255);
            this.about.Draw(spriteBatch, this.screenRect, 255);
        }
    }
}
