/*
 * Shows a scrollable help page built from a markup string of angle-bracket tags, beneath a fixed
 * header strip that holds a title label and a back button. The constructor lays out the header and
 * calls InitElements, which turns each tag into an Image or Label control and records the lowest
 * bottom edge in helpBottom. Update reads touches, turns vertical drags into a shared offset,
 * clamps that offset against helpBottom and hands it to every element. Draw paints the elements
 * first and the header over them, so content scrolled upward disappears beneath the header.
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

namespace Lode_Runner
{
    //экран "Как играть"
    public class HelpScreen:IScreen
    {
        private const int TOP_BORDER = 96;
        private const int BACK_BUTTON_HEIGHT = 75;
        private const int BACK_BUTTON_WIDTH = 152;
        //целое хранит индекс текущего кадра анимации фона
        private int backgroundFrameIndex;
        private Point offset;
        //ссылка на набор анимированных текстур
        private AnimatedTextures textures;
        private ScreenManager screenManager;
        private Button back;
        private Label label;
        private Rectangle screenRect;
        //для фиксации тачей
        private List<GestureSample> gestures;
        private Rectangle topBorderRect;
        private string backGroundAnimationName;
        private string backGroundTextureName;
        private SpriteFont font;
        private List<Control> elements;
        private int fontSize;
        private int helpBottom;

        /// <summary>
        /// Parses tags such as &lt;Left=10;Top=20;Width=64;Height=64;Image=a.b;&gt; or
        /// &lt;Label=text;&gt;, and ignores text outside angle brackets. A tag's position defaults
        /// to the right edge of the previous element (CellWidth) on its row (defaultY). Its size
        /// defaults to a fontSize square.
        /// </summary>
        private void InitElements(string rules)
        {
            bool TagsIsFound = false;
            string BufferTags = "";
            int defaultLabelWidth = 0;
            int defaultLabelHeight = 0;
            int defaultLabelLeft = 0;
            int defaultLabelTop = 0;

            int CellWidth = 0;
            int index;
            int temp = 0;
            int defaultY = 0;
            for (int i = 0; i < rules.Length; i++)
            {
                // '<' starts collecting and '>' processes and clears the buffer. Characters are
                // buffered only while inside a tag, and an empty tag "<>" produces nothing.
                switch (rules[i])
                {
                    case '<':
                        TagsIsFound = true;
                        break;
                    case '>':
                        if (TagsIsFound && BufferTags.Length > 0)
                        {
                            defaultLabelWidth = fontSize;
                            defaultLabelHeight = fontSize;
                            defaultLabelLeft = CellWidth;
                            defaultLabelTop = defaultY;
                            // Each numeric value is read after the last occurrence of its key and
                            // stops at the first non-digit, so no sign is read. A key followed by
                            // no digits gives an empty string, which Convert.ToInt32 rejects with
                            // a FormatException.
                            if (BufferTags.Contains("Width="))
                            {
                                temp = BufferTags.LastIndexOf("Width=") + "Width=".Length;
                                index = temp;
                                while (index < BufferTags.Length && BufferTags[index] >= '0' && BufferTags[index] <= '9') index++;
                                defaultLabelWidth = Convert.ToInt32(BufferTags.Substring(temp, index - temp));
                            }
                            if (BufferTags.Contains("Height="))
                            {
                                temp = BufferTags.LastIndexOf("Height=") + "Height=".Length;
                                index = temp;
                                while (index < BufferTags.Length && BufferTags[index] >= '0' && BufferTags[index] <= '9') index++;
                                defaultLabelHeight = Convert.ToInt32(BufferTags.Substring(temp, index - temp));
                            }
                            if (BufferTags.Contains("Left="))
                            {
                                temp = BufferTags.LastIndexOf("Left=") + "Left=".Length;
                                index = temp;
                                while (index < BufferTags.Length && BufferTags[index] >= '0' && BufferTags[index] <= '9') index++;
                                defaultLabelLeft = Convert.ToInt32(BufferTags.Substring(temp, index - temp));
                            }
                            if (BufferTags.Contains("Top="))
                            {
                                temp = BufferTags.LastIndexOf("Top=") + "Top=".Length;
                                index = temp;
                                while (index < BufferTags.Length && BufferTags[index] >= '0' && BufferTags[index] <= '9') index++;
                                defaultLabelTop = Convert.ToInt32(BufferTags.Substring(temp, index - temp));
                            }
                            if (BufferTags.Contains("Image="))
                            {
                                temp = BufferTags.LastIndexOf("Image=") + "Image=".Length;
                                index = temp;
                                while (index < BufferTags.Length && BufferTags[index] != ';') index++;
                                // The value up to the next ';' is split on '.', and its first two
                                // parts go to the Image constructor. A value without a dot leaves
                                // no s[1] and throws IndexOutOfRangeException.
                                string[] s = BufferTags.Substring(temp, index - temp).Split('.');
                                Control img = new Image(textures, s[0], s[1]);
                                img.Placement = new Rectangle(defaultLabelLeft, defaultLabelTop, defaultLabelWidth, defaultLabelHeight);
                                elements.Add(img);
                                // The next tag then defaults to the right edge of this image, at
                                // the same top.
                                CellWidth = defaultLabelLeft + defaultLabelWidth;
                                defaultY = defaultLabelTop;
                                if (helpBottom < defaultLabelTop + img.Placement.Height)
                                    helpBottom = defaultLabelTop + img.Placement.Height;
                            }
                            if (BufferTags.Contains("Label="))
                            {
                                temp = BufferTags.LastIndexOf("Label=") + "Label=".Length;
                                index = temp;
                                while (index < BufferTags.Length && BufferTags[index] != ';') index++;
                                // A label's text ends at the first ';', so the text cannot contain
                                // one.
                                string s = BufferTags.Substring(temp, index - temp);
                                Control lbl = new Label(font, fontSize, s);
                                // A zero size is passed here, and the width and height used below
                                // are read back from the label's Placement after it is assigned.
                                lbl.Placement = new Rectangle(defaultLabelLeft, defaultLabelTop, 0, 0);
                                elements.Add(lbl);
                                CellWidth = defaultLabelLeft + lbl.Placement.Width;
                                // Moves the default row to the label's last line. With top 100,
                                // height 90 and fontSize 30, the next tag defaults to y = 160,
                                // just right of the label's final line.
                                defaultY = defaultLabelTop + lbl.Placement.Height - fontSize;
                                if (helpBottom < defaultLabelTop + lbl.Placement.Height)
                                    helpBottom = defaultLabelTop + lbl.Placement.Height;
                            }
                            // A tag holding both Image= and Label= adds both controls, and the
                            // label's position values are the ones that carry over to the next
                            // tag.
                            BufferTags = "";
                        }
                        TagsIsFound = false;
                        break;
                    default:
                        if (TagsIsFound)
                        {
                            BufferTags += rules[i];
                        }
                        break;
                }
            }
        }
        public HelpScreen(AnimatedTextures textures, ScreenManager screenManager,
                                    Button back, Label label, Rectangle screenRect, SpriteFont font, int fontSize,
                                    string backGroundTextureName, string backGroundAnimationName, string rules)
        {
            this.font = font;
            this.fontSize = fontSize;
            elements = new List<Control>();
            this.backGroundAnimationName = backGroundAnimationName;
            this.backGroundTextureName = backGroundTextureName;
            backgroundFrameIndex = -1;
            backgroundFrameIndex = textures.GetFrameIndex(-1, backGroundTextureName, backGroundAnimationName, ref backgroundFrameIndex);
            topBorderRect = new Rectangle(0, 0, screenRect.Width, TOP_BORDER);
            gestures = new List<GestureSample>();
            offset = new Point(0, 0);
            this.textures = textures;
            this.screenManager = screenManager;
            this.back = back;
            this.label = label;
            this.screenRect = screenRect;
            // Subtracting 76, half of BACK_BUTTON_WIDTH, centers the title in the strip left of
            // the back button. On a 480-pixel-wide screen its center is at (480 - 152) / 2 = 164.
            label.Position(new Point(screenRect.Center.X - 76, TOP_BORDER / 2), PositionType.Centr);
            back.Placement = new Rectangle(screenRect.Width - BACK_BUTTON_WIDTH, 11,
                                                    BACK_BUTTON_WIDTH, BACK_BUTTON_HEIGHT);
            // Parsing needs font, fontSize and the elements list set up above.
            InitElements(rules);
        }
        public void Active(params object[] data)
        {
            back.Reset();
            // Drags and flicks are enabled for scrolling, alongside the back button's own
            // gestures.
            TouchPanel.EnabledGestures = GestureType.FreeDrag | GestureType.Flick | back.Gestures();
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
            // This is the same as offset.Y > 0, so the page cannot be pulled below its starting
            // position.
            if (TOP_BORDER + helpBottom < TOP_BORDER + helpBottom + offset.Y)
            {
                offset.Y = 0;
            }
            // When the page is taller than the area below the header and its bottom has been
            // dragged above the screen's bottom edge, the offset is pinned so that helpBottom
            // lands exactly on that edge. A screen height of 800 with helpBottom 1200 gives an
            // offset of -400.
            if (helpBottom + offset.Y < screenRect.Height && helpBottom > screenRect.Height - TOP_BORDER)
            {
                offset.Y = screenRect.Height - helpBottom;
            }
            back.Update(gameTime, ref gestures);
            if (back.State == 1 || GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                // No return follows, so the elements are still updated in this frame.
                screenManager.SetPreviousScreen();
            }
            foreach (Control item in elements)
            {
                item.Update(gameTime, ref gestures);
                // Each element is updated with the gestures before it receives this frame's
                // offset.
                item.Offset = offset;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (Control element in elements)
            {
                element.Draw(spriteBatch, screenRect, 255);
            }
            // The header is drawn after the elements, so it covers any content scrolled into the
            // top TOP_BORDER pixels.
            textures.Draw(spriteBatch, topBorderRect, backGroundTextureName, backGroundAnimationName, backgroundFrameIndex, 255);
            back.Draw(spriteBatch, screenRect, 255);
            label.Draw(spriteBatch, screenRect, 255);
        }
    }
}
