/*
 * Shows a centered logo on black for five seconds. It fades in over the first second and out over
 * the last. When the time runs out, or when the player presses select, cancel or a mouse button,
 * the screen calls the callback given to the constructor. The callback is called on each Update
 * while the remaining time is below zero, and on each matching input.
 */
using System;
using MiroDor.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;

namespace AlroZa.Screens
{
    class LogoScreen : GameScreen
    {
        #region Fields

        public delegate void dCallback();
        Texture2D logo_;
        TimeSpan fadeInTime_, fadeOutTime_, remainingLogoTime_;
        float logoDuration_ = 5.0f;
        float transitionTime_ = 1.0f;
        float alpha_ = 0.0f;
        dCallback callbackFunction_;
        bool resetElapsedGameTime_ = false;

        #endregion

        #region Initialization
        
        public LogoScreen(dCallback callbackFunction)
        {
            callbackFunction_ = callbackFunction;
            remainingLogoTime_ = TimeSpan.FromSeconds(logoDuration_);            
            // These are thresholds on the remaining time, not durations. Above 4 s the logo fades
            // in, and below 1 s it fades out.
            fadeInTime_ = TimeSpan.FromSeconds(logoDuration_ - transitionTime_);
            fadeOutTime_ = TimeSpan.FromSeconds(transitionTime_);
        }

        public override void LoadContent()
        {           
            logo_ = ScreenManager.ContentManager.Load<Texture2D>("Graphics/Screens/logo");
        }

        #endregion

        #region Draw
        
        public override void  Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null,
                Resolution.GetTransformationMatrix());
            // The logo is drawn at (640, 360) with its origin at its middle. The position is in
            // the coordinate space of Resolution's transformation matrix.
            spriteBatch.Draw(logo_, new Vector2(640f, 360f), null,
                Color.White * alpha_, 0.0f, new Vector2(logo_.Width / 2, logo_.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.End();
        }

        #endregion

        #region Update
        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            remainingLogoTime_ -= gameTime.ElapsedGameTime;

            if (remainingLogoTime_ > fadeInTime_)
            {
                double diff = remainingLogoTime_.TotalSeconds - fadeInTime_.TotalSeconds;
                // Example: with 4.5 s remaining, diff is 0.5 and alpha is 0.5; with 5 s remaining,
                // alpha is 0. Between 4 s and 1 s no branch runs, so alpha keeps its last fade-in
                // value.
                alpha_ = 1 - (float)diff / transitionTime_;
            }
            else if (remainingLogoTime_ < fadeOutTime_)
            {
                double diff = fadeOutTime_.TotalSeconds - remainingLogoTime_.TotalSeconds;
                // Example: with 0.25 s remaining, diff is 0.75 and alpha is 0.25.
                alpha_ = 1 - (float)diff / transitionTime_;
            }

            if (remainingLogoTime_ < TimeSpan.Zero)
            {
                callbackFunction_();
            }            
        }

        #endregion

        #region HandleInput

        public override void HandleInput(InputState input)
        {
            // Passing null checks input from any player, so anyone can skip the logo.
            if (input.IsMenuCancel(null) || input.IsMenuSelect(null) ||
                input.IsNewLeftMouseButtonPress() || input.IsNewRightMouseButtonPress())
                callbackFunction_();
        }

        #endregion
    }
}
