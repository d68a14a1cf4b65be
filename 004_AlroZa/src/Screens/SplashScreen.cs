using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiroDor.Graphics;
using ScreenManagement;

namespace AlroZa.Screens
{
    /// <summary>
    /// The "press start" prompt over the splash background. It raises StartButtonPressed and
    /// leaves its removal to the game.
    /// </summary>
    class SplashScreen : GameScreen
    {
        #region Fields

        public delegate void dStartButtonPressed(PlayerIndex playerIndex, bool usingKeyboard);

        private const string prompt_ = "Press Start";

        #endregion

        #region Events

        /// <summary>
        /// Start or A on a pad gives that pad and false; Enter, Space or a click gives
        /// PlayerIndex.Four, the keyboard player, and true.
        /// </summary>
        public event dStartButtonPressed StartButtonPressed;

        #endregion

        #region Initialization

        public SplashScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsNewButtonPress(Buttons.Start, null, out playerIndex) ||
                input.IsNewButtonPress(Buttons.A, null, out playerIndex))
            {
                OnStartButtonPressed(playerIndex, false);
            }
            else if (input.IsNewKeyPress(Keys.Enter) || input.IsNewKeyPress(Keys.Space) ||
                     input.IsNewLeftMouseButtonPress())
            {
                OnStartButtonPressed(PlayerIndex.Four, true);
            }
        }

        private void OnStartButtonPressed(PlayerIndex playerIndex, bool usingKeyboard)
        {
            if (StartButtonPressed != null)
            {
                StartButtonPressed(playerIndex, usingKeyboard);
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the pulsing prompt in the lower part of the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            float pulsate = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 4) * 0.25f + 0.75f;
            Vector2 origin = font.MeasureString(prompt_) / 2;
            Vector2 position = new Vector2(640, 600);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null,
                Resolution.GetTransformationMatrix());
            spriteBatch.DrawString(font, prompt_, position + Vector2.One, Color.Black * TransitionAlpha, 0,
                origin, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, prompt_, position, Color.White * pulsate * TransitionAlpha, 0,
                origin, 1, SpriteEffects.None, 0);
            spriteBatch.End();
        }

        #endregion
    }
}
