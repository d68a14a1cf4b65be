/*
 * Shows the splash texture stretched over the whole viewport, fading it in and out over 0.3
 * seconds. LoadContent must run before Draw so that the texture is loaded.
 */
using System;
using ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlroZa.Screens
{
    class BackgroundScreen : GameScreen
    {

        Texture2D backgroundTexture_;

        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(.3);
            TransitionOffTime = TimeSpan.FromSeconds(.3);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            backgroundTexture_ = ContentManager.Load<Texture2D>("Graphics/Screens/splash");
        }

        public override void UnloadContent()
        {
            // Releases every asset loaded through this screen's ContentManager, including the
            // splash texture.
            ContentManager.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Always passes false for coveredByOtherScreen, so the base update is never told that
            // another screen covers this one.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewPort = ScreenManager.GraphicsDevice.Viewport;
            Rectangle bgRect = new Rectangle(0, 0, viewPort.Width, viewPort.Height);

            spriteBatch.Begin();
            // All three color channels take TransitionAlpha with full opacity, so the image
            // darkens toward black during transitions instead of turning transparent.
            spriteBatch.Draw(backgroundTexture_, bgRect, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            spriteBatch.End();
        }
    }
}
