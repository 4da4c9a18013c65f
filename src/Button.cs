/*
 * Implements a tappable menu button as a Control. Each Update it scans the frame's gesture list
 * for a tap inside its shifted rectangle, removes that gesture, shows the press animation and may
 * vibrate. After timeInterval milliseconds it returns to the idle animation and reports State 1
 * for a single update. Draw renders the current AnimatedTextures frame with the caption centred on
 * top. The Placement and Offset setters keep buttonRect in step, and buttonRect is used for both
 * hit testing and drawing.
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
    public class Button : Control
    {
        /// <summary>
        /// Length of the vibration in milliseconds after a successful tap.
        /// </summary>
        private const int VIBRO_TIME = 10;

        /// <summary>
        /// Scratch point reused for each gesture, with its position truncated to whole pixels for
        /// the Contains test.
        /// </summary>
        private Point tmp_point;
        /// <summary>
        /// Unshifted rectangle. Writing this public field directly skips the Placement setter, so
        /// buttonRect keeps its old value until Placement or Offset is set.
        /// </summary>
        public Rectangle placement;

        private string TextureName { set; get; }            // Название текущего спрайта

        private string idleAnimationName;                   // Спрайт индефферентного состояния
        private string pressAnimationName;                  // Спрайт нажатия
        private string disabledAnimation;                   // Спрайт для блокировки

        private AnimatedTextures Textures;                  // Текстуры с информацией о анимации
        
        #region Все что связано с анимацией
            private string CurrentAnimation;                // Имя текущего спрайта
            private int CurrentFrame;                       // Текущий кадр анимации
            public int ElapsedTime = 0;                     // Счётчик кадров
        #endregion

        // состояние
        // 0 - не нажата
        // 1 - нажата
        // 2 - нажата и в переходном состоянии
        private int state;
        // 0 - выключена
        // 1 - включена
        // 2 - скрыта
        private int enabled;

        /// <summary>
        /// Placement shifted by offset, used for both hit testing and drawing.
        /// </summary>
        private Rectangle buttonRect;
        private string caption;
        private SpriteFont font;

        // Корректировка позиции для скроллинга
        Point offset;
        public Point Offset
        {
            set
            {
                offset = value;
                // Only the location is rebuilt here; width and height stay as the Placement setter
                // last copied them.
                buttonRect.Location = new Point(placement.Location.X + offset.X, placement.Location.Y + offset.Y);
            }
            get
            {
                return offset;
            }
        }

        // Переходное состояние и настройки
        int timeInterval;  // Минимальная длительность переходного состояния
        /// <summary>
        /// Milliseconds gathered while state is 2. It is separate from ElapsedTime, which drives
        /// the animation frames.
        /// </summary>
        int elapsedTime = 0;    // Сколько прошло времени
        Settings settings;

        public Rectangle Placement
        {
            get
            {
                return placement;
            }
            set
            {
                placement = value;
                // The size and location are copied first and then shifted by the current offset.
                // For example, placement (10,20) with offset (0,-50) puts buttonRect at (10,-30).
                buttonRect = placement;
                buttonRect.Location = new Point(placement.Location.X + offset.X, placement.Location.Y + offset.Y);
            }
        }
        // Включен (кнопка работает) или выключен
        public int Enabled
        {
            get 
            {
                return enabled;
            }
            set 
            {
                // Only a real change has any effect. Setting 2 (hidden) leaves state and animation
                // as they were; Update then ignores taps and Draw skips the button.
                if (enabled != value)
                {
                    enabled = value;

                    // Если было выключение
                    if (enabled == 0)
                    {
                        state = 0;
                        // Включим спрайт выключенного состояния
                        this.ChangeAnimation(disabledAnimation);
                    }

                    // Если было включение
                    if (enabled == 1)
                    {
                        state = 0;
                        // Включим спрайт не нажатого состояния
                        this.ChangeAnimation(idleAnimationName);
                    }
                }
            }
        }
        // Состояние кнопки (нажата или нет)
        public int State 
        {
            get
            {
                return state;
            }
        }

        // Конструктор
        public Button(string texture, string idleAnimation, string pressAnimation, string disabledAnimation, AnimatedTextures textures, Rectangle screenRect, SpriteFont font, string caption, int timeInterval, Settings settings) 
        {
            this.disabledAnimation = disabledAnimation;
            this.settings = settings;
            ElapsedTime = 0;
            elapsedTime = 0;
            this.timeInterval = timeInterval;
            this.font = font;
            this.caption = caption;
            this.TextureName = texture;
            this.CurrentAnimation = this.idleAnimationName = idleAnimation;
            this.CurrentFrame = -1;
            // Uses the textures parameter because the Textures field is only assigned below. It
            // passes -1 as the current frame, as ChangeAnimation does when an animation starts.
            this.CurrentFrame = textures.GetFrameIndex(this.CurrentFrame, texture, CurrentAnimation, ref this.ElapsedTime);
            this.pressAnimationName = pressAnimation;
            Textures = textures;

            // Goes through the setter so buttonRect is built; offset is still zero at this point.
            Placement = screenRect;

            state = 0;

            tmp_point = new Point();
            Offset = new Point(0, 0);
            buttonRect = placement;

            // По умолчанию кнопка включена
            Enabled = 1;
        }

        // Получить тип жестов
        public GestureType Gestures()
        {
            return GestureType.Tap;
        }
        // Смена анимации
        public void ChangeAnimation(string animationName)
        {
            // Asking for the animation already showing does nothing, so repeated press requests
            // keep the current frame.
            if (CurrentAnimation != animationName)
            {
                CurrentAnimation = animationName;
                int el = 0;
                // A local zero counter is passed by reference, so the shared ElapsedTime is left
                // untouched.
                CurrentFrame = Textures.GetFrameIndex(-1, TextureName, CurrentAnimation, ref el);
            }
        }
        // Сброс
        public void Reset()
        {
            state = 0;
            // Hidden buttons (2) fall into the else branch and get the idle animation.
            if (enabled == 0)
            {
                this.ChangeAnimation(disabledAnimation);
            }
            else
            {
                this.ChangeAnimation(idleAnimationName);
            }
        }
        // Обновление
        public void Update(GameTime gameTime, ref List<GestureSample> gestures)
        {
            // Если мы находимся в переходном состоянии
            if (state == 2)
            {
                // Time is added before the tap check, so the frame of the tap itself does not
                // count toward timeInterval.
                elapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            }

            // Если кнопка была нажата в прошлом кадре, то сбрасываем
            if (state == 1)
            {
                // State 1 only lasts from one Update to the next, so callers must read State after
                // Update to see a click.
                state = 0;
            }

            int i;

            if (enabled == 1)
            {
                // Проверяем, не нажата ли мы
                for (i = 0; i < gestures.Count; i++)
                {
                    tmp_point.X = (int)gestures[i].Position.X;
                    tmp_point.Y = (int)gestures[i].Position.Y;
                    if (buttonRect.Contains(tmp_point))
                    {
                        if (gestures[i].GestureType == GestureType.Tap)
                        {
                            // The tap is removed so controls updated later in the frame do not
                            // also react to it. i-- keeps the gesture that moves into this slot
                            // from being skipped.
                            gestures.RemoveAt(i);
                            i--;

                            ChangeAnimation(pressAnimationName);
                            // A further tap while already in state 2 keeps the gathered
                            // elapsedTime, so the transition timer is not restarted.
                            state = 2;

                            if (settings.VibroOn)
                            {
                                VibrateController.Default.Start(TimeSpan.FromMilliseconds(VIBRO_TIME));
                            }
                        }
                    }
                }
            }

            this.ElapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            this.CurrentFrame = Textures.GetFrameIndex(this.CurrentFrame, this.TextureName, this.CurrentAnimation, ref this.ElapsedTime);

            // Если мы находимся в переходном состоянии и время перехода вышло
            if (state == 2 && elapsedTime >= timeInterval)
            {
                // Example with timeInterval 100 and 33 ms frames: the tap frame adds nothing, then
                // the timer reads 33, 66, 99 and 132, so the fifth Update sets state 1. A
                // timeInterval of 0 or less gives state 1 in the same Update as the tap.
                state = 1;
                this.ChangeAnimation(idleAnimationName);
                elapsedTime = 0;
            }
        }

        // Отображение
        public void Draw(SpriteBatch spriteBatch, Rectangle screenRect, int alpha) 
        {
            // Skipped when off screen or hidden. A disabled button (0) is still drawn, using its
            // disabled animation.
            if (buttonRect.Intersects(screenRect) && enabled != 2)
            {
                Textures.Draw(spriteBatch, buttonRect, TextureName, CurrentAnimation, CurrentFrame, alpha);
                // The caption is centred by subtracting half its measured size. For example,
                // centre (200,100) and text measuring 80x20 gives a draw point of (160,90).
                spriteBatch.DrawString(font, caption, new Vector2(buttonRect.Center.X - font.MeasureString(caption).X / 2.0f,
                    buttonRect.Center.Y - font.MeasureString(caption).Y / 2.0f), Color.White);
            }
        }
    }
}
