/*
 * Describes one game object: its world rectangle, three packed state numbers, two free counters
 * and a shared AnimatedTextures set that maps its texture and animation names to a frame. The
 * owner calls Update each tick with a screen location; that raises OnUpdate, then advances the
 * animation clock and frame unless only the location is wanted. Draw then renders the current
 * frame if it overlaps the visible area.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;

namespace Lode_Runner
{
    public delegate void GameElementHandler(GameElement sender);

    public class GameElement
    {
        Guid id;
        public Guid ID 
        { 
            get { return id; } 
        }

        int currentFrame;

        private string textureName { get; set; }
        private string animationName { get; set; }
        private AnimatedTextures textures;

        /// <summary>
        /// Three two-digit states share one decimal number: State1 in the units and tens, State2 in
        /// the hundreds and thousands, and State3 above them.
        /// </summary>
        int state;
        /// <summary>
        /// Setting State1 keeps the higher digits: state 1234 with State1 set to 7 becomes 1200 + 7
        /// = 1207.
        /// </summary>
        public int State1 { get { return state % 100; } set { state = state / 100 * 100 + value % 100; } }
        /// <summary>
        /// Rebuilds from the digits above State2, the current State1 and the new value's last two
        /// digits: state 51234 with State2 set to 5 gives 50000 + 34 + 500 = 50534.
        /// </summary>
        public int State2 { get { return (state / 100) % 100; } set { state = state / 10000 * 10000 + State1 + (value * 100) % 10000; } }
        public int State3 { get { return (state / 10000) % 100; } set { state = state / 100000000 * 100000000 + State2 * 100 + State1 + (value * 10000) % 1000000; } }

        public ElementsType Type { get; set; }

        public Rectangle WorldRect;

        Rectangle screenRect;

        public int Alpha { get; set; }

        public GameElement(ElementsType type, int state, Rectangle rect, 
                            AnimatedTextures textures,
                            string textureName, string animationName)
        {
            this.Alpha = 255;
            id = Guid.NewGuid();
            this.textures = textures;
            this.Type = type;
            // Only the last two digits of the given state are kept, as State1.
            State1 = state;
            this.textureName = textureName;
            this.animationName = animationName;
            // -1 marks that no frame has been chosen yet; ChangeAnimation resets to the same
            // value.
            this.currentFrame = -1;
            WorldRect = rect;
            screenRect = WorldRect;
            ElapsedTime = 0;
            ElapsedTime2 = 0;
            Value1 = 0;
            Value2 = 0;
        }

        public int ElapsedTime;
        public int ElapsedTime2;

        public int Value1;
        public int Value2;

        public void ChangeAnimation(string animationName)
        {
            // Only a different name resets the frame, so calling this every tick with the same
            // animation does not restart it.
            if (this.animationName != animationName)
            {
                this.animationName = animationName;
                currentFrame = -1;
            }
        }

        public event GameElementHandler AnimationFinished;
        public event GameElementHandler OnUpdate;

        public void Update(GameTime gameTime, Point location, bool location_only)
        {
            if (OnUpdate != null) OnUpdate(this);

            screenRect.Location = location;
            if (location_only) return;

            // ElapsedTime goes by reference so the texture set can alter the accumulated time as
            // it picks the frame.
            ElapsedTime += gameTime.ElapsedGameTime.Milliseconds;

            currentFrame = textures.GetFrameIndex(currentFrame, textureName, animationName, ref ElapsedTime);

            // The flag is read from the shared texture set right after this element's own
            // GetFrameIndex call.
            if (textures.AnimationFinished)
                if (AnimationFinished != null) AnimationFinished(this);
        }

        public void Draw(SpriteBatch spriteBatch, Rectangle screenRect)
        {

            // The parameter is the visible area, tested against the element's own screen rectangle
            // set in Update.
            if (screenRect.Intersects(this.screenRect))
                textures.Draw(spriteBatch, this.screenRect, textureName, animationName, currentFrame, this.Alpha);
        }
    }
}
