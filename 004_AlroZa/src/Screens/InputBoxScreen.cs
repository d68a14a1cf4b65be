/*
 * Collects a short line of typed text in a popup and passes it to listeners through Finished.
 * Characters come from the game window's TextInput event, which LoadContent hooks and
 * UnloadContent unhooks; the ScreenManager calls these when the screen is added and removed once
 * content is loaded. HandleInput handles Backspace and confirmation. After confirmation the box
 * ignores further typing and input while it transitions off.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiroDor.Graphics;
using ScreenManagement;

namespace AlroZa.Screens
{
    /// <summary>
    /// A popup that asks for a line of text typed on the keyboard, at most
    /// Constants.MaxPlayerNameLength characters. Enter or A on a pad raises Finished with the text
    /// and closes the box.
    /// </summary>
    class InputBoxScreen : GameScreen
    {
        #region Fields

        private string title_;
        private StringBuilder text_ = new StringBuilder();
        /// <summary>
        /// Set on confirmation. It blocks further typing, keeps Finished from being raised twice
        /// and hides the cursor.
        /// </summary>
        private bool finished_;

        #endregion

        #region Events

        public event EventHandler<InputBoxEventArgs> Finished;

        #endregion

        #region Initialization

        public InputBoxScreen(string title)
        {
            title_ = title;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Typed characters arrive through the window's text input.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // Unsubscribed in UnloadContent, so a removed box stops receiving characters from the
            // window.
            ScreenManager.Game.Window.TextInput += TextEntered;
        }

        public override void UnloadContent()
        {
            ScreenManager.Game.Window.TextInput -= TextEntered;

            base.UnloadContent();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Keeps printable characters the font can draw, up to the name length.
        /// </summary>
        private void TextEntered(object sender, TextInputEventArgs e)
        {
            // Control characters, such as the backspace the window also reports, are dropped here.
            // HandleInput does deletion from the Back key instead.
            if (finished_ || char.IsControl(e.Character) || text_.Length >= Constants.MaxPlayerNameLength)
            {
                return;
            }

            // Characters the font lacks are skipped, so MeasureString and DrawString in Draw never
            // meet one.
            if (ScreenManager.Font.Characters.Contains(e.Character))
            {
                text_.Append(e.Character);
            }
        }

        public override void HandleInput(InputState input)
        {
            if (finished_)
            {
                return;
            }

            if (input.IsNewKeyPress(Keys.Back) && text_.Length > 0)
            {
                text_.Remove(text_.Length - 1, 1);
            }

            if (input.IsNewKeyPress(Keys.Enter) || input.IsNewButtonPress(Buttons.A, ControllingPlayer))
            {
                finished_ = true;

                if (Finished != null)
                {
                    Finished(this, new InputBoxEventArgs(text_.ToString()));
                }

                ExitScreen();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Darkens the screens beneath and draws the title and the text with a blinking cursor.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darkens the screens beneath to two thirds of the transition alpha, which is about
            // 0.67 black when fully on and fades with the transition.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Shows the cursor during the first half of every second; for example it is visible at
            // 3.2 s but not at 3.7 s.
            bool showCursor = !finished_ && gameTime.TotalGameTime.TotalSeconds % 1 < 0.5;
            string text = text_.ToString();
            Vector2 titleSize = font.MeasureString(title_);
            Vector2 textSize = font.MeasureString(text);
            // The text starts half its width left of x 640, so it is centred there. A 200 px wide
            // text starts at 540 and the cursor follows at 740.
            Vector2 textPosition = new Vector2(640 - textSize.X / 2, 380);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null,
                Resolution.GetTransformationMatrix());
            spriteBatch.DrawString(font, title_, new Vector2(640, 320), Color.White * TransitionAlpha, 0,
                titleSize / 2, 1, SpriteEffects.None, 0);
            // Origin (0, half height) anchors the text by its left edge and centres it vertically
            // on y 380.
            spriteBatch.DrawString(font, text, textPosition, Color.Khaki * TransitionAlpha, 0,
                new Vector2(0, textSize.Y / 2), 1, SpriteEffects.None, 0);
            if (showCursor)
            {
                spriteBatch.DrawString(font, "_", textPosition + new Vector2(textSize.X, 0), Color.Khaki * TransitionAlpha, 0,
                    new Vector2(0, font.LineSpacing / 2), 1, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }

        #endregion
    }
}
