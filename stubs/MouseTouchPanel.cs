// Stand-in for the phone's touch screen (a device): MonoGame DesktopGL never feeds TouchPanel,
// so this component turns the left mouse button into one touch point through MonoGame's
// internal TouchPanel.AddEvent: Pressed when it goes down, Moved each frame while it is held,
// Released when it comes up. Touch points and gestures then both work.
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Lode_Runner
{
    public class MouseTouchPanel : GameComponent
    {
        private static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);
        private bool pressed;

        public MouseTouchPanel(Game game) : base(game)
        {
        }

        public static void AddTouch(TouchLocationState state, Vector2 position)
        {
            AddTouch(0, state, position);
        }

        public static void AddTouch(int id, TouchLocationState state, Vector2 position)
        {
            addEvent.Invoke(null, new object[] { id, state, position, false });
        }

        public override void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            bool down = mouse.LeftButton == ButtonState.Pressed;
            Vector2 position = new Vector2(mouse.X, mouse.Y);
            if (down) AddTouch(pressed ? TouchLocationState.Moved : TouchLocationState.Pressed, position);
            else if (pressed) AddTouch(TouchLocationState.Released, position);
            pressed = down;
        }
    }
}
