/*
 * Implements a two-state toggle control. Every tap inside Placement shifted by Offset is removed
 * from the gesture list, flips state between 0 and 1, and switches between the free and checked
 * texture/animation pairs, with an optional short vibration. Value sets the state directly, but
 * the drawn texture only follows after Reset or ChangeAnimation. Update advances the current
 * animation frame, and Draw renders it when the shifted rectangle meets the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Devices;

namespace Lode_Runner
{
    public class CheckBox : Control
    {
        private const int VIBRO_TIME = 10;

        /// <summary>
        /// 0 means unchecked and uses the free textures; 1 means checked.
        /// </summary>
        int state = 0;

        // Корректировка позиции для скроллинга
        public Point Offset { set; get; }

        #region Все что связано с анимацией
            private int ElapsedTime;        // Счётчик кадров
            private int CurrentFrame;       // Текущий кадр анимации
            private AnimatedTextures Textures;      // Текстуры с информацией о анимации
            private string CheckedTextureName;      // Название текущей текстуры
            private string CheckedAnimation;    // Название текущей анимации
            private string FreeTextureName;
            private string FreeAnimation;
        #endregion

        // Сейвы
        private Settings settings;

        private string CurrentTextureName;
        private string CurrentAnimation;

        // Получить тип жестов
        public GestureType Gestures()
        {
            return GestureType.Tap;
        }
        // Прямоугольник
        public Rectangle Placement { get; set; }
        // Включен (кнопка работает) или выключен
        public int Enabled { get; set; }
        // Состояние кнопки (нажата или нет)
        public int State
        {
            get
            {
                return state;
            }
        }

        public bool Value
        {
            // Only changes state; call Reset afterwards to make the drawn texture match.
            set
            {
                if (value)
                {
                    state = 1;
                }
                else
                {
                    state = 0;
                }
            }
        }

        // Конструктор
        public CheckBox(AnimatedTextures textures, string checkedTextureName, string checkedAnimationName, string freeTextureName, string freeAnimationName, Settings settings)
        {
            FreeTextureName = CurrentTextureName = freeTextureName;
            FreeAnimation = CurrentAnimation = freeAnimationName;
            CheckedTextureName = checkedTextureName;
            CheckedAnimation = checkedAnimationName;
            Textures = textures;
            this.settings = settings;
            state = 0;
            // ElapsedTime is still 0 here and is passed by reference to pick the starting frame of
            // the free animation.
            CurrentFrame = Textures.GetFrameIndex(-1, FreeTextureName, FreeAnimation, ref ElapsedTime);
        }

        // Смена анимации
        public void ChangeAnimation()
        {
            // Reset already chooses the texture and animation from state, so changing the
            // animation is the same operation.
            Reset();
        }

        // Обновление
        public void Update(GameTime gameTime, ref List<GestureSample> gestures)
        {
            ElapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            Point jp = new Point();
            
            // The hit rectangle is rebuilt on each call from Placement and Offset, so scrolling
            // needs no extra bookkeeping.
            Rectangle _newRect = new Rectangle(this.Placement.X + Offset.X, this.Placement.Y + Offset.Y, this.Placement.Width, this.Placement.Height);

            for (int i = 0; i < gestures.Count; i++)
            {
                jp.X = (int)gestures[i].Position.X;
                jp.Y = (int)gestures[i].Position.Y;
                if (_newRect.Contains(jp))
                {
                    if (gestures[i].GestureType == GestureType.Tap)
                    {
                        // Removing the tap stops later controls from reacting to it. i-- keeps the
                        // loop on the gesture that moved into this slot.
                        gestures.RemoveAt(i);
                        i--;
                        // XOR flips 0 and 1. Two taps inside the box in one frame cancel out and
                        // leave the state as it was.
                        state = state ^ 1;
                        this.ChangeAnimation();

                        if (settings.VibroOn)
                        {
                            VibrateController.Default.Start(TimeSpan.FromMilliseconds(VIBRO_TIME));
                        }
                    }
                }
            }

            // ElapsedTime is not cleared on a toggle, so time gathered before the tap is applied
            // to the new animation here.
            CurrentFrame = Textures.GetFrameIndex(CurrentFrame, CurrentTextureName, CurrentAnimation, ref ElapsedTime);
        }

        // Отображение
        public void Draw(SpriteBatch spriteBatch, Rectangle screenRect, int alpha)
        {
            Rectangle _newRect = new Rectangle(this.Placement.X + Offset.X, this.Placement.Y + Offset.Y, this.Placement.Width, this.Placement.Height);
            if (_newRect.Intersects(screenRect))
            {
                Textures.Draw(spriteBatch, _newRect, CurrentTextureName, CurrentAnimation, CurrentFrame, alpha);
            }            
        }

        // сброс
        public void Reset()
        {
            int el = 0;
            // Any state other than 0 is treated as checked.
            if (state == 0)
            {
                CurrentTextureName = FreeTextureName;
                CurrentAnimation = FreeAnimation;
            }
            else
            {
                CurrentTextureName = CheckedTextureName;
                CurrentAnimation = CheckedAnimation;
            }
            // A local zero counter restarts the chosen animation without touching ElapsedTime.
            CurrentFrame = Textures.GetFrameIndex(-1, CurrentTextureName, CurrentAnimation, ref el);
        }
    }
}
