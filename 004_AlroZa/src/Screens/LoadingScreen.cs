using System;
using ScreenManagement;
using ScreenManagement.Services;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AlroZa.Screens
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer amount of time to load their data, we want the menu system
    /// to be entirely gone before we start loading the game. This is done as a
    /// transition, which first runs the screens that are transitioning off to 
    /// their hidden state, then gives the new screens a chance to load themselves,
    /// then finally runs them back up into their active state.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        bool loadingIsSlow_;
        bool otherScreensAreGone_;

        GameScreen[] screensToLoad_;

        /// <summary>
        /// Static, so the flag from the most recent Load call is the one Update reads, shared by
        /// every loading screen.
        /// </summary>
        static bool preloadIngameAssets_;

        #endregion

        #region Initialization

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            loadingIsSlow_ = loadingIsSlow;
            screensToLoad_ = screensToLoad;

            // Only the fade-in time is set; TransitionAlpha drives the opacity of the "Loading..."
            // text during it.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Creates a loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // This overload never preloads the in-game assets.
            Load(screenManager, loadingIsSlow, controllingPlayer, false, screensToLoad);
        }

        /// <summary>
        /// Creates a loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer, bool preloadIngameAssets,
                                params GameScreen[] screensToLoad)
        {
            preloadIngameAssets_ = preloadIngameAssets;

            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                // Screens only begin their exit transition here; Draw detects when they have all
                // been removed.
                screen.ExitScreen();
            }

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                                     loadingIsSlow, screensToLoad);

            // Added after the ExitScreen calls, so this screen is the one left once the others
            // finish leaving.
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone_)
            {
                // The hand-off happens once: this screen removes itself in the same update that
                // adds the new screens.
                ScreenManager.RemoveScreen(this);

                if (preloadIngameAssets_)
                {
                    // Runs before any of the new screens is added to the manager.
                    AssetPreloader.LoadIngameAssets(ScreenManager.ContentManager);
                }

                foreach (GameScreen screen in screensToLoad_)
                {
                    // Null entries in screensToLoad are skipped rather than added.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the game timing mechanism that we have just finished a very
                // long frame, and that it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only screen that is active, ready to load,
            // and the other screens have been removed, we make sure, that
            // we stop drawing these screens later.
            if (ScreenState == ScreenState.Active &&
                ScreenManager.GetScreens().Length == 1)
            {
                // Requires the fade-in to have finished and no other screen left. The flag is set
                // while drawing, so the load in Update starts on a later frame, after the loading
                // message has been drawn at least once.
                otherScreensAreGone_ = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on.
            if (loadingIsSlow_)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

                string message = "Loading...";

                // Center the text in the viewport.
                Vector2 textSize = font.MeasureString(message);
                // Example: a 1280x720 viewport and a 200x40 text give position (540, 340).
                Vector2 textPosition = (viewportSize - textSize) / 2;

                Color color = Color.White * TransitionAlpha;

                // Draw the text.
                spriteBatch.Begin();
                spriteBatch.DrawString(font, message, textPosition, color);
                spriteBatch.End();
            }
        }


        #endregion
    }
}
