/*
 * Gives the shared shape of an on-screen control: where it sits, which touch gestures it needs, a
 * per-frame update from this frame's gestures, drawing, and a reset. The settings screen keeps
 * Labels in a List<Control> and updates and draws them through this interface.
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
    /// <summary>
    /// Общий интерфейс для элементов управления
    /// </summary>
    public interface Control
    {
        Point Offset
        {
            get;
            set;
        }

        /// <summary>
        /// Returns GestureType flags. Screens OR these flags together and assign them to
        /// TouchPanel.EnabledGestures.
        /// </summary>
        GestureType Gestures();

        Rectangle Placement
        {
            get;
            set;
        }

        int Enabled
        {
            get;
            set;
        }
        /// <summary>
        /// Read-only. The screens compare it with 1 and 0 to act on input.
        /// </summary>
        int State
        {
            get;
        }
        /// <summary>
        /// The list is shared by every control on a screen for the frame and is passed by ref.
        /// </summary>
        void Update(GameTime gameTime, ref List<GestureSample> gestures);
        void Draw(SpriteBatch spriteBatch, Rectangle screenRect, int alpha);
        /// <summary>
        /// Вернуться в исходное состояние
        /// </summary>
        void Reset();
    }
}
