/*
 * Shows a message with a line of usage hints in a popup that dims the screens beneath. HandleInput
 * checks menu select, then a left click, then menu cancel, and acts on at most one of them per
 * frame. Both accepting paths go through Accept, which raises Accepted before starting the exit;
 * cancel exits without raising anything.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiroDor.Graphics;
using ScreenManagement;

namespace AlroZa.Screens
{
    /// <summary>
    /// A popup that shows a message over the screens beneath it. Menu select raises Accepted and
    /// closes the box; menu cancel only closes it.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Drawn below the message in grey at three quarters scale.
        /// </summary>
        private const string usageText_ = "A, Enter = ok     B, Esc = cancel";

        private string message_;

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;

        #endregion

        #region Initialization

        public MessageBoxScreen(string message)
        {
            message_ = message;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// A left click accepts for the keyboard player, PlayerIndex.Four.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // playerIndex receives the player who pressed select, and it is handed on to Accepted
            // listeners.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                Accept(playerIndex);
            }
            else if (input.IsNewLeftMouseButtonPress())
            {
                Accept(PlayerIndex.Four);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }
        }

        private void Accept(PlayerIndex playerIndex)
        {
            if (Accepted != null)
            {
                Accepted(this, new PlayerIndexEventArgs(playerIndex));
            }

            ExitScreen();
        }

        #endregion

        #region Draw

        /// <summary>
        /// Darkens the screens beneath and draws the message and the usage text centred.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Dims the screens beneath to two thirds of TransitionAlpha, following the transition
            // in and out.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Vector2 messageSize = font.MeasureString(message_);
            Vector2 usageSize = font.MeasureString(usageText_);
            // The message is raised by half the usage height, so the pair sits roughly centred on
            // y 360. For example, a message height of 30 and a usage height of 20 put the
            // message's centre at 350, spanning 335 to 365.
            Vector2 messagePosition = new Vector2(640, 360 - usageSize.Y / 2);
            // The usage line's top edge is placed 20 px below the point where a message centred on
            // 360 would end; with the heights above, that is 360 + 15 + 20 = 395.
            Vector2 usagePosition = new Vector2(640, 360 + messageSize.Y / 2 + 20);

            Color color = Color.White * TransitionAlpha;
            Color usageColor = Color.Gray * TransitionAlpha;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null,
                Resolution.GetTransformationMatrix());
            spriteBatch.DrawString(font, message_, messagePosition, color, 0, messageSize / 2, 1, SpriteEffects.None, 0);
            // Origin (half width, 0) centres the usage text horizontally and hangs it from its top
            // edge.
            spriteBatch.DrawString(font, usageText_, usagePosition, usageColor, 0, new Vector2(usageSize.X / 2, 0), 0.75f, SpriteEffects.None, 0);
            spriteBatch.End();
        }

        #endregion
    }
}
