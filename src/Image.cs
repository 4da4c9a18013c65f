/*
 * Implements a display-only animated picture. Update advances its single animation through
 * AnimatedTextures using the gathered milliseconds. Draw renders the current frame into Placement
 * shifted by Offset, when that rectangle meets the screen and Enabled is not 2. It asks for no
 * gestures, takes no input, and its State stays 0.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Lode_Runner
{
    public class Image : Control
    {
        int state = 0;

        // Корректировка позиции для скроллинга
        public Point Offset { set; get; }

        #region Все что связано с анимацией
            private int ElapsedTime;    // Счётчик кадров
            private int CurrentFrame;   // Текущий кадр анимации
            private AnimatedTextures Textures;      // Текстуры с информацией о анимации
            private string TextureName;             // Название текущей текстуры
            private string Animation;       // Название текущей анимации
        #endregion

        // Получить тип жестов
        public GestureType Gestures()
        {
            return GestureType.None;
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

        // Конструктор
        public Image(AnimatedTextures textures, string textureName, string animationName) 
        {
            TextureName = textureName;              
            this.Animation = animationName;
            Textures = textures;
            // -1 is the frame handed to GetFrameIndex on the first Update; no frame is resolved in
            // the constructor.
            CurrentFrame = -1;
        }

        // Обновление
        public void Update(GameTime gameTime, ref List<GestureSample> gestures)
        {
            ElapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            // ElapsedTime is passed by reference, so GetFrameIndex can consume the time it uses to
            // step frames.
            CurrentFrame = Textures.GetFrameIndex(CurrentFrame, TextureName, Animation, ref ElapsedTime);
        }

        // Отображение
        public void Draw(SpriteBatch spriteBatch, Rectangle screenRect, int alpha)
        {
            // Rebuilt on each call so a change of Offset takes effect at once.
            Rectangle _newRect = new Rectangle(this.Placement.X + Offset.X, this.Placement.Y + Offset.Y, this.Placement.Width, this.Placement.Height);
            // Enabled 2 hides the image, the same hidden value Button uses.
            if (_newRect.Intersects(screenRect) && Enabled != 2)
            {
                Textures.Draw(spriteBatch, _newRect, TextureName, Animation, CurrentFrame, alpha); 
            }            
        }

        // сброс
        public void Reset()
        {
            
        }


    }
}
