/*
 * Implements an on-screen touch joystick with two buttons. Update runs once per frame: it advances
 * four sprite animations through the shared AnimatedTextures, then reads the raw TouchPanel state,
 * tracking one touch id for the stick and one for the buttons so steering and pressing can happen
 * at the same time. The stick touch becomes an angle, a knob offset clamped to the control's
 * radius, and one of twelve direction sectors exposed as State; presses come out as bits in
 * ButtonsState. Draw renders the base, the shifted knob and both buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;

namespace Lode_Runner
{
    public class Joystick : Control
    {
        /// <summary>
        /// Per-axis distance in pixels; when both offsets from the centre are below it, the stick
        /// reports no direction.
        /// </summary>
        private const double dead_zone = 30;
        /// <summary>
        /// Horizontal offsets smaller than this are treated as straight up or down, which avoids
        /// dividing by a near-zero X in the angle calculation.
        /// </summary>
        private const double eps = 2;
        private int BackCurrentFrame;
        private int FrontCurrentFrame;
        private int ButtonACurrentFrame;
        private int ButtonBCurrentFrame;
        private AnimatedTextures Textures;

        /// <summary>
        /// Touch ids that own the stick and the buttons; -1 means no touch is tracked.
        /// </summary>
        private int jTouchID;
        private int btnTouchID;

        private string BackTextureName { get; set; }
        private string BackAnimationName { get; set; }

        private string FrontTextureName { get; set; }
        private string FrontAnimationName{ get; set; }

        private string ButtonATextureName { get; set; }
        private string ButtonAAnimationName { get; set; }

        private string ButtonBTextureName { get; set; }
        private string ButtonBAnimationName { get; set; }

        public int Enabled { get; set; }

        public Point Offset { get; set; }

        public int ControlSize { get; set; }

        private Point stick_offset;
        private int tmp_ang;

        /// <summary>
        /// Direction sector 1 to 12 from GetJoystickState, or 0 when the stick is idle.
        /// </summary>
        private int joystickState;
        public int State { get { return joystickState;} }

        /// <summary>
        /// Bit 0x01 is button A and 0x02 is button B; both are set when a touch lies in both
        /// rectangles.
        /// </summary>
        private int buttonsState;
        public int ButtonsState { get { return buttonsState; } }

        private Rectangle joystickPlacement;
        public Rectangle Placement
        {
            get { return joystickPlacement; }
            set { joystickPlacement = value; }
        }

        private Rectangle buttonAPlacement;
        public Rectangle ButtonAPlacement
        {
            get { return buttonAPlacement; }
            set { buttonAPlacement = value; }
        }

        private Rectangle buttonBPlacement;
        public Rectangle ButtonBPlacement
        {
            get { return buttonBPlacement; }
            set { buttonBPlacement = value; }
        }

        public void Reset()
        {
        }


        int jBackElapsedTime;
        int jFrontElapsedTime;
        int btnAElapsedTime;
        int btnBElapsedTime;

        Vector2 delta = new Vector2();

        public Joystick
        (
            AnimatedTextures textures,
            string backTextureName, string backAnimationName,
            string frontTextureName, string frontAnimationName,
            string buttonATextureName, string buttonAAnimationName,
            string buttonBTextureName, string buttonBAnimationName
        )
        {
            // Frames start at -1 so the first GetFrameIndex call returns each animation's first
            // frame.
            jTouchID = -1; btnTouchID = -1;

            // ControlSize acts as the stick's diameter: Update uses ControlSize / 2, with integer
            // division, as the radius for both capture and clamping.
            ControlSize = 1;

            ButtonATextureName = buttonATextureName;
            ButtonAAnimationName = buttonAAnimationName;
            ButtonACurrentFrame = -1;

            ButtonBTextureName = buttonBTextureName;
            ButtonBAnimationName = buttonBAnimationName;
            ButtonBCurrentFrame = -1;

            tmp_ang = 0;

            BackTextureName = backTextureName;
            BackAnimationName = backAnimationName;
            BackCurrentFrame = -1;

            FrontTextureName = frontTextureName;
            FrontAnimationName = frontAnimationName;
            FrontCurrentFrame = -1;

            Textures = textures;

            jBackElapsedTime = 0;
            jFrontElapsedTime = 0;
            btnAElapsedTime = 0;
            btnBElapsedTime = 0;
        }

        public GestureType Gestures()
        {
            return GestureType.Tap | GestureType.Hold | GestureType.FreeDrag | GestureType.DragComplete;
        }

        // Пересечение курсора с контуром джойстика
        private Point CircleIntersect(int rad, Vector2 delta, ref int angl)
        {
            // Angles are degrees counterclockwise from the right, with screen Y pointing down, so
            // delta (0, 50), below the centre, gives 270; when |Y| is within the dead zone, angl
            // is left unchanged here.
            if (Math.Abs(delta.X) < eps)
            {
                if (delta.Y > dead_zone) angl = 270;
                if (delta.Y < -dead_zone) angl = 90;
            }
            else
            {
                // Atan only covers -90 to 90, so the component signs pick the quadrant: (10, -10)
                // gives -45 then 45 (up-right), (10, 10) gives 315, (-10, -10) gives 135 and (-10,
                // 10) gives 225.
                angl = (int)(Math.Atan(delta.Y / delta.X) * 180 / Math.PI);
                if (delta.X < 0) angl = 180 - angl;
                if (delta.X > 0 && delta.Y > 0 && angl > 0) angl = 360 - angl;
                if (delta.X > 0 && delta.Y < 0) angl = -angl;
            }

            // Beyond the radius the offset is scaled onto the circle: radius 50 and delta (60,
            // 80), length 100, give coef 0.5 and the point (30, 40).
            if (Math.Sqrt(Math.Pow(delta.X, 2) + Math.Pow(delta.Y, 2)) > rad)
            {
                double coef = rad / Math.Sqrt(Math.Pow(delta.X, 2) + Math.Pow(delta.Y, 2));
                return new Point((int)(coef * delta.X), (int)(coef * delta.Y));
            }
            else
            {
                // Inside the dead zone the knob snaps to the centre and angl becomes -1, which
                // GetJoystickState maps to 0.
                if ((Math.Abs(delta.X) < dead_zone) && (Math.Abs(delta.Y) < dead_zone))
                {
                    angl = -1;
                    return new Point(0, 0);
                }
                return new Point((int)delta.X, (int)delta.Y);
            }
        }

        private int GetJoystickState(int angl)
        {
            // Twelve 30-degree sectors, sector 1 centred on 0 degrees (right) and counting
            // counterclockwise: 90 gives 4, 180 gives 7, 315 gives 11. The dead-zone angle -1
            // passes the first test, fails angl >= 0 and falls through to 0.
            if (angl <= 15 || angl > 345)
            {
                if (angl >= 0) return 1;
            }
            else if (angl <= 45 && angl > 15) return 2;
            else if (angl <= 75 && angl > 45) return 3;
            else if (angl <= 105 && angl > 75) return 4;
            else if (angl <= 135 && angl > 105) return 5;
            else if (angl <= 165 && angl > 135) return 6;
            else if (angl <= 195 && angl > 165) return 7;
            else if (angl <= 225 && angl > 195) return 8;
            else if (angl <= 255 && angl > 225) return 9;
            else if (angl <= 285 && angl > 255) return 10;
            else if (angl <= 315 && angl > 285) return 11;
            else if (angl <= 345 && angl > 315) return 12;
            return 0;
         }

        public void Update(GameTime gameTime, ref List<GestureSample> gestures)
        {
            // Button bits are rebuilt every frame, so a button reads as pressed only while a touch
            // is on it.
            buttonsState = 0;

            // Each animation has its own clock; GetFrameIndex zeroes the one passed by ref when it
            // advances that frame.
            jBackElapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            jFrontElapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            btnAElapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            btnBElapsedTime += gameTime.ElapsedGameTime.Milliseconds;

            BackCurrentFrame = Textures.GetFrameIndex(BackCurrentFrame, BackTextureName, BackAnimationName, ref jBackElapsedTime);
            FrontCurrentFrame = Textures.GetFrameIndex(FrontCurrentFrame, FrontTextureName, FrontAnimationName, ref jFrontElapsedTime);
            ButtonACurrentFrame = Textures.GetFrameIndex(ButtonACurrentFrame, ButtonATextureName, ButtonAAnimationName, ref btnAElapsedTime);
            ButtonBCurrentFrame = Textures.GetFrameIndex(ButtonBCurrentFrame, ButtonBTextureName, ButtonBAnimationName, ref btnBElapsedTime);

            stick_offset.X = 0; stick_offset.Y = 0;
            TouchCollection touches = TouchPanel.GetState();
            bool was_released = true;

            // With no touches at all, both tracked ids and the direction are cleared.
            if (touches.Count <= 0)
            {
                jTouchID = -1;
                btnTouchID = -1;
                joystickState = 0;
                return;
            }
            for (int i = 0; i < touches.Count; i++)
            {
                // was_released stays true only if the tracked button touch is absent from this
                // frame's touches.
                if (btnTouchID == touches[i].Id) was_released = false;

                // While the stick is held, FreeDrag samples are removed from the caller's gesture
                // list, so code reading that list after this call does not see them.
                if (jTouchID != -1)
                {
                    for (int j = 0; j < gestures.Count; j++)
                        if (gestures[j].GestureType == GestureType.FreeDrag)
                        {
                            gestures.RemoveAt(j);
                            j--;
                        }
                }

                // A new press captures the stick only when no touch owns it and the press lies
                // within the radius of the placement centre.
                if (touches[i].State == TouchLocationState.Pressed && jTouchID == -1)
                    if (Math.Sqrt(Math.Pow(touches[i].Position.X - Placement.Center.X, 2) +
                                  Math.Pow(touches[i].Position.Y - Placement.Center.Y, 2)
                                 ) <= (ControlSize / 2))
                        jTouchID = touches[i].Id;

                if (jTouchID == touches[i].Id)
                    if (touches[i].State == TouchLocationState.Pressed || touches[i].State == TouchLocationState.Moved)
                    {
                        delta.X = touches[i].Position.X - Placement.Center.X;
                        delta.Y = touches[i].Position.Y - Placement.Center.Y;
                        stick_offset = CircleIntersect(ControlSize / 2, delta, ref tmp_ang);
                        joystickState = GetJoystickState(tmp_ang);
                    }

                // Releasing the owning touch frees the stick and sets the direction to 0;
                // stick_offset was already zeroed above, so the knob draws centred.
                if (jTouchID == touches[i].Id)
                    if (touches[i].State == TouchLocationState.Released)
                    {
                        jTouchID = -1;
                        joystickState = 0;
                    }
            }
            if (was_released) btnTouchID = -1;
            // A touch counts for the buttons if it is not the stick touch and is either a fresh
            // press while no button touch is tracked, or the tracked button touch still down; a
            // tracked touch that slides off both rectangles keeps its id but sets no bits.
            foreach (var touch in touches)
                if (touch.Id != jTouchID && ((btnTouchID == -1 && touch.State == TouchLocationState.Pressed) || 
                                             (touch.Id == btnTouchID && touch.State != TouchLocationState.Released)))
                {
                    // All four edges count as inside the button rectangle.
                    if (ButtonAPlacement.Left <= touch.Position.X && ButtonAPlacement.Right >= touch.Position.X &&
                        ButtonAPlacement.Top <= touch.Position.Y && ButtonAPlacement.Bottom >= touch.Position.Y)
                    {
                        btnTouchID = touch.Id;
                        buttonsState |= 0x01;
                    }
                    if (ButtonBPlacement.Left <= touch.Position.X && ButtonBPlacement.Right >= touch.Position.X &&
                        ButtonBPlacement.Top <= touch.Position.Y && ButtonBPlacement.Bottom >= touch.Position.Y)
                    {
                        btnTouchID = touch.Id;
                        buttonsState |= 0x02;
                    }
                }
        }

        public void Draw(SpriteBatch spriteBatch, Rectangle screenRect, int alpha)
        {
            // Parts outside screenRect are skipped; the knob is drawn at the base's size, shifted
            // by stick_offset.
            if (Placement.Intersects(screenRect))
            {
                Textures.Draw(spriteBatch, Placement, BackTextureName, BackAnimationName, BackCurrentFrame, alpha);
                Rectangle new_placement = Placement;
                new_placement.Offset(stick_offset);
                Textures.Draw(spriteBatch, new_placement, FrontTextureName, FrontAnimationName, FrontCurrentFrame, alpha);
            }

            if (ButtonAPlacement.Intersects(screenRect))
                Textures.Draw(spriteBatch, ButtonAPlacement, ButtonATextureName, ButtonAAnimationName, ButtonACurrentFrame, alpha);

            if (ButtonBPlacement.Intersects(screenRect))
                Textures.Draw(spriteBatch, ButtonBPlacement, ButtonBTextureName, ButtonBAnimationName, ButtonBCurrentFrame, alpha);
        }
    }
}
