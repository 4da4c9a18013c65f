/*
 * Keeps named sprite-strip animations and steps their frames over time. Each AnimatedTexture pairs
 * one texture, laid out as a single row of equal-width frames, with a dictionary of Animation
 * frame ranges, and AnimatedTextures looks both up by name. A caller keeps its own current frame
 * index and elapsed milliseconds, passes them to GetFrameIndex on each update, stores the returned
 * index and hands it to Draw. An unknown texture or animation name throws from the dictionary
 * lookups.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Lode_Runner
{
    public class Animation
    {
        public int FirstFrameIndex { get; set; }
        public int LastFrameIndex { get; set; }

        public int TimePerFrame { get; set; }

        public bool Cycle { get; set; }
        public int FrameWidth { get; set; }
        public int FrameHeight { get; set; }

        public Animation()
        {
            FirstFrameIndex = 0;
            LastFrameIndex = 0;
            // With int.MinValue, TimePerFrame <= elapsedTime holds for any elapsed value, so
            // GetFrameIndex advances such an animation on every call.
            TimePerFrame = int.MinValue;
            FrameWidth = 48;
            FrameHeight = 48;

            Cycle = false;
        }

        public Animation(int firstFrameIndex, int lastFrameIndex, int frameWidth, int frameHeight, int timePerFrame, bool cycle)
        {
            FirstFrameIndex = firstFrameIndex;
            LastFrameIndex = lastFrameIndex;
            TimePerFrame = timePerFrame;
            FrameWidth = frameWidth;
            FrameHeight = frameHeight;
            Cycle = cycle;
        }
    }

    public class AnimatedTexture
    {
        private Dictionary<string, Animation> animation;
        
        public Texture2D Texture { get; set; }
        
        public Animation GetAnimation(string name) { return animation[name]; }
        
        public int FramesCount { get; set; }

        /// <summary>
        /// Stores the passed dictionary object itself, so entries added to it later are visible
        /// here.
        /// </summary>
        public AnimatedTexture(ref Dictionary<string, Animation> animation, ref Texture2D texture, int framesCount)
        {
            this.animation = animation;
            this.Texture = texture;
            this.FramesCount = framesCount;
        }

        public Rectangle GetRect(string animationName, int frameIndex)
        {
            // Frames sit side by side in one row, so the source x is width times index: with
            // 48-wide frames, index 3 gives the rectangle (144, 0, 48, 48).
            return new Rectangle(animation[animationName].FrameWidth * frameIndex, 0, animation[animationName].FrameWidth, animation[animationName].FrameHeight);
        }
    }

    public class AnimatedTextures
    {
        private Dictionary<string, AnimatedTexture> animatedTextures;

        /// <summary>
        /// Overwritten by every GetFrameIndex call, so it describes only the most recent call; it
        /// is true when a non-cycling animation is held on its last frame.
        /// </summary>
        public bool AnimationFinished;

        public AnimatedTextures(ref Dictionary<string, AnimatedTexture> animatedTextures)
        {
            this.animatedTextures = animatedTextures;
        }

        public Point GetAnimationFrameSize(string textureName, string animationName)
        {
            return new Point(animatedTextures[textureName].GetAnimation(animationName).FrameWidth, animatedTextures[textureName].GetAnimation(animationName).FrameHeight);
        }

        public int GetFrameIndex(int currentFrameIndex, string textureName, string animationName, ref int elapsedTime)
        {
            Animation animation = animatedTextures[textureName].GetAnimation(animationName);

            AnimationFinished = false;

            // A negative index starts the animation at its first frame and leaves elapsedTime
            // untouched.
            if (currentFrameIndex < 0) return animation.FirstFrameIndex;

            if (animation.TimePerFrame <= elapsedTime)
            {
                // Time left over past TimePerFrame is dropped, so at most one frame is advanced
                // per call.
                elapsedTime = 0;
                int new_frame_index;
                if (currentFrameIndex == animation.LastFrameIndex)
                {
                    if (animation.Cycle)
                    {
                        new_frame_index = animation.FirstFrameIndex;
                    }
                    else
                    {
                        new_frame_index = animation.LastFrameIndex;
                        AnimationFinished = true;
                    }
                }
                else
                    new_frame_index = currentFrameIndex + 1;

                // Wraps indexes that run past the texture: with FramesCount 4, stepping from frame
                // 3 gives 4, which becomes 0.
                if (new_frame_index >= animatedTextures[textureName].FramesCount) new_frame_index = 0;

                return new_frame_index;
            }
            return currentFrameIndex;
        }


        public void Draw(SpriteBatch spriteBatch, Rectangle rect, string textureName, string animationName, int frameIndex, int alpha)
        {
            // The same alpha scales all four channels, from 0 (invisible) to 255 (full colour).
            Color color = new Color(alpha, alpha, alpha, alpha);
            spriteBatch.Draw
            (
                animatedTextures[textureName].Texture,
                rect,
                animatedTextures[textureName].GetRect(animationName, frameIndex),
                color
            );
        }
    }
}
