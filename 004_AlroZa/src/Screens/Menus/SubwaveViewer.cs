using System;
using Microsoft.Xna.Framework;
using TorteNor.WaveControl;

namespace AlroZa.Screens.Menus
{
    /// <summary>
    /// Developer menu listing one wave's subwaves. Choosing one opens the SubwaveEditor on it;
    /// "Add Subwave" appends a new one. The list is rebuilt when the screen regains focus, so edits
    /// show.
    /// </summary>
    class SubwaveViewer : MenuScreen
    {
        #region Fields

        private Wave wave_;

        #endregion

        #region Initialization

        public SubwaveViewer(Wave wave)
            : base("Wave #" + wave.Id.ToString())
        {
            wave_ = wave;

            this.TitleColor = Color.Cyan;
            this.MenuEntryColor = Color.GhostWhite;
            this.SelectedMenuEntryColor = Color.Red;

            CreateMenu();
        }

        /// <summary>
        /// One entry per subwave: start time, creature and amount. Id is the subwave's index.
        /// </summary>
        private void CreateMenu()
        {
            menuEntries_.Clear();

            MenuEntry addEntry = new MenuEntry(this, "Add Subwave");
            addEntry.Selected += AddSubwaveEntrySelected;
            menuEntries_.Add(addEntry);

            for (int i = 0; i < wave_.SubWaves.Count; i++)
            {
                SubWave subWave = wave_.SubWaves[i];
                string creature = subWave.CreatureName ?? ("#" + subWave.CreatureId.ToString());
                string title = subWave.TimePoint.ToString() + "s: " + creature + " x" + subWave.Amount.ToString();
                MenuEntry menuEntry = new MenuEntry(this, title);
                menuEntry.Selected += SubwaveEntrySelected;
                menuEntry.Id = i;
                menuEntries_.Add(menuEntry);
            }

            selectedEntry_ = Math.Min(selectedEntry_, menuEntries_.Count - 1);
        }

        #endregion

        #region Handlers

        private void AddSubwaveEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            wave_.AddSubWave();
            CreateMenu();
        }

        private void SubwaveEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MenuEntry menuEntry = (MenuEntry)sender;

            ScreenManager.AddScreen(new SubwaveEditor(wave_.SubWaves[menuEntry.Id]), ControllingPlayer);
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (gotFocus_)
            {
                CreateMenu();
            }
        }

        #endregion
    }
}
