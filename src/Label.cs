/*
 * Implements a text control that draws a string, possibly over several lines, relative to an
 * anchor point. Position stores the anchor and a PositionType. GetPosition turns them into the
 * top-left draw point by subtracting the measured width and the line height times the line count,
 * then adds Offset. Placement and LabelRect expose the resulting bounds, and setting Placement
 * switches to LeftTop anchoring. It asks for no gestures, and its Update methods do nothing.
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
    public class Label : Control
    {
        // Текст надписи
        private string label = "";        
        // Выбранное значение
        public string Value 
        { 
            set 
            {
                // linesCount is only recomputed when the text actually changes. Each newline adds
                // a line, so text with one newline counts as 2 lines.
                if (label != value)
                {
                    label = value;
                    linesCount = label.Split('\n').Count();
                }
            }
            get 
            {
                return label;
            } 
        } 
        // Корректировка позиции для скроллинга
        public Point Offset { set; get; }
        // Сброс
        public void Reset() { }
        // Высота шрифта
        private int fontSize;
        // Шрифт
        private SpriteFont font;
        // Позиция
        Point position;
        // Тип позиционирования
        PositionType positionType;
        // Количество строк
        int linesCount;
        // Установка позиции текста
        public void Position(Point position, PositionType posType)
        {
            this.position = position;
            this.positionType = posType;
        }
        // Прямоугольник, ориентированный по тексту
        public Rectangle LabelRect
        {
            get
            {
                // Height is always one line of fontSize, unlike Placement, which uses linesCount,
                // and no Offset is applied. For example, Centr at (100,50) with text 40 wide and
                // fontSize 20 gives (80,40,40,20).
                Point pos;
                switch (positionType)
                {
                    case PositionType.Centr:
                        {
                            pos = new Point(position.X - (int)(font.MeasureString(label).X / 2.0f), position.Y - fontSize / 2);
                        } break;
                    case PositionType.CentrBottom:
                        {
                            pos = new Point(position.X - (int)(font.MeasureString(label).X / 2.0f), position.Y - fontSize);
                        } break;
                    case PositionType.CentrTop:
                        {
                            pos = new Point(position.X - (int)(font.MeasureString(label).X / 2.0f), position.Y);
                        } break;
                    case PositionType.LeftBottom:
                        {
                            pos = new Point(position.X, position.Y - fontSize);
                        } break;
                    case PositionType.LeftCentr:
                        {
                            pos = new Point(position.X, position.Y - fontSize / 2);
                        } break;
                    case PositionType.RightBottom:
                        {
                            pos = new Point(position.X - (int)font.MeasureString(label).X, position.Y - fontSize);
                        } break;
                    case PositionType.RightCentr:
                        {
                            pos = new Point(position.X - (int)font.MeasureString(label).X, position.Y - fontSize / 2);
                        } break;
                    case PositionType.RightTop:
                        {
                            pos = new Point(position.X - (int)font.MeasureString(label).X, position.Y);
                        } break;
                    default:
                        {
                            pos = new Point(position.X, position.Y);
                        } break;
                }
                return new Rectangle(pos.X, pos.Y, (int)font.MeasureString(label).X, fontSize);
            }
        }
        // Конструктор
        public Label(SpriteFont font, int fontSize)
        {
            this.fontSize = fontSize;
            this.positionType = PositionType.LeftTop;
            this.font = font;
            // Sets LineSpacing on the shared SpriteFont object, so every user of this font steps
            // lines by fontSize. This matches the linesCount * fontSize heights used by this
            // class.
            this.font.LineSpacing = fontSize;
            position = new Point(0, 0);
            // label is set directly, not through Value, so linesCount keeps its default of 0 until
            // Value changes the text.
            label = "";
        }
        public Label(SpriteFont font, int fontSize, string text)
        {
            this.fontSize = fontSize;
            this.positionType = PositionType.LeftTop;
            this.font = font;
            position = new Point(0, 0);
            // Goes through Value so linesCount is counted for the initial text.
            Value = text;
        }

        // Обновление
        public void Update(GameTime gameTime)
        {

        }

        // Получить позицию текста при отображении
        private Vector2 GetPosition()
        {
            Vector2 retPos;
            switch (positionType)
            {
                case PositionType.Centr:
                    {
                        // The vertical shift uses integer arithmetic: fontSize 15 with 3 lines
                        // gives 45 / 2 = 22.
                        retPos = new Vector2(position.X - font.MeasureString(label).X / 2.0f,
                            position.Y - fontSize * linesCount / 2);
                    } break;
                case PositionType.CentrBottom:
                    {
                        retPos = new Vector2(position.X - font.MeasureString(label).X / 2.0f,
                            position.Y - fontSize * linesCount);
                    } break;
                case PositionType.CentrTop:
                    {
                        retPos = new Vector2(position.X - font.MeasureString(label).X / 2.0f, position.Y);
                    } break;
                case PositionType.LeftBottom:
                    {
                        retPos = new Vector2(position.X, position.Y - fontSize * linesCount);
                    } break;
                case PositionType.LeftCentr:
                    {
                        retPos = new Vector2(position.X, position.Y - fontSize * linesCount / 2);
                    } break;
                case PositionType.RightBottom:
                    {
                        // Example: anchor (300,200), text 60 wide, fontSize 16 and 2 lines gives
                        // (240,168) before Offset is added.
                        retPos = new Vector2(position.X - font.MeasureString(label).X, position.Y - fontSize * linesCount);
                    } break;
                case PositionType.RightCentr:
                    {
                        retPos = new Vector2(position.X - font.MeasureString(label).X, position.Y - fontSize * linesCount / 2);
                    } break;
                case PositionType.RightTop:
                    {
                        retPos = new Vector2(position.X - font.MeasureString(label).X, position.Y);
                    } break;
                default:
                    {
                        // LeftTop and any other value use the anchor unchanged.
                        retPos = new Vector2(position.X, position.Y);
                    } break;
            }

            // Смещение
            retPos.X += Offset.X;
            // Offset is added after anchoring, so scrolling moves the text without changing the
            // stored anchor.
            retPos.Y += Offset.Y;

            return retPos;
        }
        // Отображение
        public void Draw(SpriteBatch spriteBatch, Rectangle screenRect, int alpha)
        {
            // Drawn in white at the point GetPosition computes.
            spriteBatch.DrawString(font, label, GetPosition(), Color.White); 
        }

        // Получить тип жестов
        public GestureType Gestures()
        {
            return GestureType.None;
        }
        // Прямоугольник
        public Rectangle Placement
        {
            get
            {
                // Built from GetPosition, so the rectangle includes Offset and the anchor
                // adjustment; the height is linesCount * fontSize.
                return new Rectangle((int)GetPosition().X, (int)GetPosition().Y, (int)font.MeasureString(label).X, linesCount * fontSize);
            }
            set
            {
                // Only the location is kept; the width and height of the assigned rectangle are
                // ignored and anchoring becomes LeftTop.
                Position(value.Location, PositionType.LeftTop);
            }
        }
        // Включен (кнопка работает) или выключен
        public int Enabled { get; set; }
        // Состояние кнопки (нажата или нет)
        public int State { get; private set; }
        public void Update(GameTime gameTime, ref List<GestureSample> gestures)
        {

        }
    }
}
