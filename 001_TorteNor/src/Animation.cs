/*
 * Picks which frame of a sprite sheet to show from elapsed game time, and maps that frame number
 * to a source rectangle in the texture. Update must run every tick. It adds the elapsed
 * milliseconds to TimePassed, derives the frame from FrameDuration, FrameCount and FrameOffset,
 * fires a per-frame callback when the frame changes, and fires CallbackFunction once TimePassed
 * exceeds a nonzero Duration. Temporary and constant frame shifts are added after that, so
 * callbacks see unshifted frame numbers. Owners reconfigure a running animation by resetting
 * TimePassed and changing the frame properties, often from inside the completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiroDor;


namespace TorteNor
{
    /// <summary>
    /// This class handles sprite animations for creatures and objects.
    /// </summary>
    public class Animation
    {
        public Animation()
        {

        }

        /// <summary>
        /// Goes through CloneFrom, so the copy starts with no callbacks, no temporary shift and
        /// zero elapsed time, or a random start when RandomAnimationLifeTime is set. Alpha and
        /// DrawScale keep their defaults.
        /// </summary>
        public Animation(Animation toCopy)
        {
            CloneFrom(toCopy);
        }

        #region Fields
        public delegate void dCallbackFunction(Animation a);

        public dCallbackFunction CallbackFunction { get; set; }

        /// <summary>
        /// Starts at -1 so the first Update counts as a frame change and fires a callback
        /// registered for the starting frame.
        /// </summary>
        private int lastFrame_ = -1;
        /// <summary>
        /// Keyed by absolute frame number, that is including FrameOffset but before any frame
        /// shift.
        /// </summary>
        private Dictionary<int, dCallbackFunction> frameCallbacks_ = new Dictionary<int, dCallbackFunction>();
        public Dictionary<int, dCallbackFunction> FrameCallbacks { get { return frameCallbacks_; } }

        private float alpha_ = 1f;
        private float drawScale_ = 1f;
        private int updateCounter_;

        private int currentFrame_;
        public float Alpha { get { return alpha_; } set { alpha_ = value; } }
        public int CurrentFrame { get { return currentFrame_; } }
        public float DrawScale { get { return drawScale_; } set { drawScale_ = value; } }
        /// <summary>
        /// In milliseconds; 0 means the animation never finishes.
        /// </summary>
        public int Duration { get; set; }
        public bool Finished { get; set; }
        private int frameOffset_;
        /// <summary>
        /// Setting the offset also jumps the current frame to it, so the new start frame shows even
        /// before the next Update.
        /// </summary>
        public int FrameOffset
        {
            get
            {
                return frameOffset_;
            }
            set
            {
                frameOffset_ = value;
                currentFrame_ = value;
            }
        }
        public int FrameCount { get; set; }
        public int FrameDuration { get; set; }
        public Vector2 FrameSize { get; set; }
        public int Id { get; set; }
        public bool RandomAnimationLifeTime { get; set; }
        public string SpriteSheet { get; set; }
        public string SpriteName { get; set; }
        public double TimePassed;
        #endregion

        /// <summary>
        /// Fill in all fields from a different object.
        /// </summary>
        public void CloneFrom(Animation toClone)
        {
            if (toClone == null)
                return;

            CallbackFunction = null;
            Duration = toClone.Duration;
            frameCallbacks_.Clear();
            FrameDuration = toClone.FrameDuration;
            FrameCount = toClone.FrameCount;
            FrameOffset = toClone.FrameOffset;
            FrameSize = toClone.FrameSize;
            Id = toClone.Id;
            RandomAnimationLifeTime = toClone.RandomAnimationLifeTime;
            SpriteName = toClone.SpriteName;
            SpriteSheet = toClone.SpriteSheet;
            TimePassed = 0;
            currentFrame_ = FrameOffset;
            frameShift_ = 0;
            shiftDuration_ = TimeSpan.Zero;

            if (RandomAnimationLifeTime)
            {
                // Starts the clock at a random point between 0 and FrameDuration * FrameCount, for
                // example up to 400 ms for 4 frames of 100 ms, so copies made from one template do
                // not animate in step.
                TimePassed = BpRandom.GetRandomInteger(0, FrameDuration * FrameCount);
            }
        }

        public void Update(GameTime gameTime)
        {
            updateCounter_++;
            TimePassed += gameTime.ElapsedGameTime.TotalMilliseconds;
            // Once TimePassed is past a nonzero Duration, the frame is frozen and the callback
            // runs on every later Update, because TimePassed keeps growing. Callbacks that chain a
            // new stage reset TimePassed to stop this.
            if ((Duration != 0) && (TimePassed > Duration))
            {
                Finished = true;
                if (CallbackFunction != null)
                {
                    CallbackFunction(this);
                }
                return;
            }

            if (FrameDuration != 0)
            {
                // Example: FrameDuration 75, FrameCount 2, FrameOffset 2 and TimePassed 160 give
                // (int)2.13 % 2 + 2 = frame 2. FrameCount must be nonzero here, or the integer
                // modulo throws.
                currentFrame_ = (int)(TimePassed / FrameDuration) % FrameCount + FrameOffset;
                // Fires only when the frame differs from the one at the last Update, so a
                // registered frame callback runs once per visit to that frame.
                if ((lastFrame_ != CurrentFrame) && FrameCallbacks.ContainsKey(CurrentFrame))
                {
                    FrameCallbacks[CurrentFrame](this);
                }
            }
            else
            {
                currentFrame_ = FrameOffset;
            }
            // Recorded before the shifts are added, so frame-change detection stays on the
            // unshifted sequence.
            lastFrame_ = CurrentFrame;

            // Constant or temporary frame shift
            if (shiftDuration_ > TimeSpan.Zero)
            {
                // The temporary shift is added on top of the freshly computed frame each tick, so
                // it does not accumulate. It stops once the remaining duration reaches zero.
                shiftDuration_ -= gameTime.ElapsedGameTime;
                currentFrame_ += frameShift_;
            }

            currentFrame_ += constantFrameShift_;
        }

        public string GetCurrentFrameName()
        {
            // For example, SpriteName "trap" on frame 3 gives "trap3".
            return SpriteName + CurrentFrame.ToString();
        }

        /// <summary>
        /// Get location and bounds of the current animation frame in a texture.
        /// </summary>
        public Rectangle GetCurrentFrameInTexture(Texture2D texture)
        {
            return GetFrameInTexture(CurrentFrame, FrameSize, texture);
        }

        public Rectangle GetFrameInTexture(int frameNumber, Vector2 frameSize, Texture2D texture)
        {
            // Frames are laid out row by row. Example: a 100 pixel wide texture with 20x20 frames
            // holds 5 per row, so frame 7 is row 1, column 2, giving the rectangle (40, 20, 20,
            // 20).
            int framesPerRow = (int)(texture.Width / frameSize.X);
            int verticalschift = (int)((frameNumber / framesPerRow) * frameSize.Y);
            int horizontalschift = (int)((frameNumber % framesPerRow) * frameSize.X);
            return new Rectangle(
                    horizontalschift,
                    verticalschift,
                    (int)frameSize.X,
                    (int)frameSize.Y);
        }

        private int constantFrameShift_;
        private int frameShift_;
        private TimeSpan shiftDuration_;

        public void ResetConstantFrameShift()
        {
            constantFrameShift_ = 0;
        }

        /// <summary>
        /// Replaces any temporary shift still running; the new shift lasts for the given amount of
        /// game time.
        /// </summary>
        public void ShiftFrames(int amount, TimeSpan duration)
        {
            frameShift_ = amount;
            shiftDuration_ = duration;
        }

        /// <summary>
        /// Stays in effect until ResetConstantFrameShift; CloneFrom does not clear it.
        /// </summary>
        public void SetConstantFrameShift(int amount)
        {
            constantFrameShift_ = amount;
        }
    }
}
