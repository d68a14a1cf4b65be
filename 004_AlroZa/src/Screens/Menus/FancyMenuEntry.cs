using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement.Services;

namespace AlroZa.Screens.Menus
{
    /// <summary>
    /// A menu entry that fades into its selected colour, pulses while selected, fades with its
    /// screen's transition and sounds the menu when it becomes selected or is chosen.
    /// </summary>
    class FancyMenuEntry : MenuEntry
    {
        #region Fields

        /// <summary>
        /// Set once by the game; the entries stay silent while it is null.
        /// </summary>
        public static ISoundMaster Sound;

        /// <summary>
        /// 0 = not selected, 1 = fully selected; moves over a quarter second.
        /// </summary>
        private float selectionFade_;
        private bool wasSelected_;

        #endregion

        #region Initialization

        public FancyMenuEntry(MenuScreen parent, string text)
            : base(parent, text)
        {
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Sounds the menu when the entry becomes selected, and moves the selection fade.
        /// </summary>
        public override void Update(bool isSelected, GameTime gameTime)
        {
            if (isSelected && !wasSelected_)
            {
                PlayMenuSound();
            }
            wasSelected_ = isSelected;

            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;
            if (isSelected)
            {
                selectionFade_ = Math.Min(selectionFade_ + fadeSpeed, 1);
            }
            else
            {
                selectionFade_ = Math.Max(selectionFade_ - fadeSpeed, 0);
            }
        }

        protected internal override void OnSelectEntry(PlayerIndex playerIndex)
        {
            PlayMenuSound();
            base.OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Draws like MenuEntry, with the colour blended by the selection fade, a pulse while
        /// selected and the parent's transition alpha. The batch is begun by the caller.
        /// </summary>
        public override void Draw(bool isSelected, GameTime gameTime)
        {
            var spriteBatch = Parent.ScreenManager.SpriteBatch;
            var font = Parent.MenuEntryFont;
            float alpha = Parent.TransitionAlpha;

            double time = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 1 + pulsate * 0.03f * selectionFade_;

            Color color = Color.Lerp(Parent.MenuEntryColor, Parent.SelectedMenuEntryColor, selectionFade_) * alpha;
            Color outline = Color.Black * alpha;
            var origin = new Vector2(0, font.LineSpacing / 2);

            // Four black copies offset one pixel diagonally form the outline, as in MenuEntry.
            spriteBatch.DrawString(font, text_, new Vector2(position_.X - 1, position_.Y + 1), outline, 0,
                                   origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text_, new Vector2(position_.X - 1, position_.Y - 1), outline, 0,
                                   origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text_, new Vector2(position_.X + 1, position_.Y + 1), outline, 0,
                                   origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text_, new Vector2(position_.X + 1, position_.Y - 1), outline, 0,
                                   origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text_, position_, color, 0,
                                   origin, scale, SpriteEffects.None, 0);
        }

        #endregion

        #region Helpers

        private void PlayMenuSound()
        {
            if (Sound != null)
            {
                Sound.PlaySfx("menu-select", GameState.ViewportCenter);
            }
        }

        #endregion
    }
}
