using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ScreenManagement
{
    /// <summary>
    /// Keeps the stack of screens. The game drives it by hand: it assigns ContentManager and
    /// GraphicsDevice and calls Initialize, LoadContent, UnloadContent, Update and Draw. Input
    /// is read once per frame and goes to the topmost screen that takes it; screens beneath a
    /// screen that is not a popup are covered.
    /// </summary>
    public class ScreenManager
    {
        #region Members

        private readonly List<GameScreen> screens_ = new List<GameScreen>();
        private readonly List<GameScreen> screensToUpdate_ = new List<GameScreen>();

        private readonly InputState input_ = new InputState();

        private readonly Game game_;

        private SpriteBatch spriteBatch_;
        private SpriteFont font_;
        private Texture2D blankTexture_;

        private bool contentLoaded_;

        #endregion

        #region Properties

        public Game Game
        {
            get { return game_; }
        }

        public GraphicsDevice GraphicsDevice { get; set; }

        /// <summary>
        /// The game's shared content.
        /// </summary>
        public ContentManager ContentManager { get; set; }

        /// <summary>
        /// Shared by all screens; made in LoadContent.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch_; }
        }

        public SpriteFont Font
        {
            get { return font_; }
        }

        #endregion

        #region Constructor, Initialize, Load and Unload

        public ScreenManager(Game game)
        {
            game_ = game;
        }

        /// <summary>
        /// Removes every screen. Touches no graphics.
        /// </summary>
        public void Initialize()
        {
            foreach (GameScreen screen in screens_.ToArray())
                RemoveScreen(screen);
        }

        /// <summary>
        /// Makes the sprite batch and loads the screens already added.
        /// </summary>
        public void LoadContent()
        {
            spriteBatch_ = new SpriteBatch(GraphicsDevice);

            blankTexture_ = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture_.SetData(new Color[] { Color.White });

            contentLoaded_ = true;

            foreach (GameScreen screen in screens_.ToArray())
                screen.LoadContent();
        }

        public void UnloadContent()
        {
            foreach (GameScreen screen in screens_.ToArray())
                screen.UnloadContent();
        }

        /// <summary>
        /// Loads the font that screens use by default.
        /// </summary>
        public void SetStandardFont(string assetName)
        {
            font_ = ContentManager.Load<SpriteFont>(assetName);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates every screen, top first, and gives the input to the topmost screen that is
        /// transitioning on or active.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // The devices are read only when a game runs.
            if (game_ != null)
                input_.Update();

            // Screens may add or remove screens while they update, so a copy is walked.
            screensToUpdate_.Clear();
            screensToUpdate_.AddRange(screens_);

            bool otherScreenHasFocus = game_ != null && !game_.IsActive;
            bool coveredByOtherScreen = false;

            while (screensToUpdate_.Count > 0)
            {
                GameScreen screen = screensToUpdate_[screensToUpdate_.Count - 1];
                screensToUpdate_.RemoveAt(screensToUpdate_.Count - 1);

                // A screen removed earlier in this frame is skipped.
                if (!screens_.Contains(screen))
                    continue;

                screen.UpdateFocus(otherScreenHasFocus);
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input_);
                        otherScreenHasFocus = true;
                    }

                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        /// <summary>
        /// Draws every screen that is not hidden, bottom first.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens_.ToArray())
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Screens

        /// <summary>
        /// Puts the screen on top. A null controllingPlayer lets any player control it.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer = null)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            if (contentLoaded_)
                screen.LoadContent();

            screens_.Add(screen);
        }

        /// <summary>
        /// Removes the screen at once, without a transition. Removing it again does nothing.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (!screens_.Remove(screen))
                return;

            screensToUpdate_.Remove(screen);

            if (contentLoaded_)
                screen.UnloadContent();

            screen.OnRemove();
        }

        /// <summary>
        /// A copy of the screens, bottom first.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens_.ToArray();
        }

        public bool ContainsScreen<T>() where T : GameScreen
        {
            foreach (GameScreen screen in screens_)
            {
                if (screen is T)
                    return true;
            }

            return false;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws black over the whole viewport with the given alpha, in its own batch.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch_.Begin();
            spriteBatch_.Draw(blankTexture_, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.Black * alpha);
            spriteBatch_.End();
        }

        #endregion
    }
}
