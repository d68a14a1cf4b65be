using Microsoft.Xna.Framework;
using ScreenManagement.Services;

namespace AlroZa.Screens.Menus
{
    /// <summary>
    /// A menu entry that sounds the menu when it becomes selected or is chosen.
    /// </summary>
    class FancyMenuEntry : MenuEntry
    {
        #region Fields

        /// <summary>
        /// Set once by the game; the entries stay silent while it is null.
        /// </summary>
        public static ISoundMaster Sound;

        private bool wasSelected_;

        #endregion

        #region Initialization

        public FancyMenuEntry(MenuScreen parent, string text)
            : base(parent, text)
        {
        }

        #endregion

        #region Update

        /// <summary>
        /// Sounds the menu when the entry becomes selected.
        /// </summary>
        public override void Update(bool isSelected, GameTime gameTime)
        {
            if (isSelected && !wasSelected_)
            {
                PlayMenuSound();
            }
            wasSelected_ = isSelected;
        }

        protected internal override void OnSelectEntry(PlayerIndex playerIndex)
        {
            PlayMenuSound();
            base.OnSelectEntry(playerIndex);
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
