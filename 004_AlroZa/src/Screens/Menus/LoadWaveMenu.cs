/*
 * Offers five wave-pattern slots, A to E. Selecting one loads that slot's saved pattern and opens
 * a WaveSelectMenu on it. When this menu gets focus back and the opened menu has set
 * StartWaveTrigger, the menu cancels itself so the wave can start.
 */
using TorteNor.WaveControl;
using AlroZa.Misc;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;

namespace AlroZa.Screens.Menus
{
    class LoadWaveMenu : FancyMenuScreen
    {
        #region Fields

        WaveSelectMenu waveSelectMenu_;

        #endregion

        #region Initialization

        public LoadWaveMenu(string title) : base(title)
        {
            for (char c = 'A'; c <= 'E'; c++)
            {
                FancyMenuEntry wavePatternEntry = new FancyMenuEntry(this, "Wave Pattern " + c);
                wavePatternEntry.Selected += EntrySelected;
                // The letter is stored as Id and cast back to char in EntrySelected to pick the
                // savegame slot.
                wavePatternEntry.Id = c;

                menuEntries_.Add(wavePatternEntry);
            }            
        }

        #endregion

        #region Handle Input

        protected void EntrySelected(object sender, PlayerIndexEventArgs e)
        {
            FancyMenuEntry entry = (FancyMenuEntry)sender;

            WavePattern pattern;

            char patternToken = (char)entry.Id;
            // Any exception while loading, such as a slot never saved, falls back to an empty
            // WavePattern. An unreadable save shows up as a blank pattern rather than an error.
            try
            {
                pattern = Savegame.LoadWavePattern(patternToken);   
            }
            catch
            {                
                pattern = new WavePattern();
            }

            waveSelectMenu_ = new WaveSelectMenu(pattern, patternToken);
            waveSelectMenu_.TitlePosition = new Vector2(640f, 125f);
            waveSelectMenu_.FirstEntryPosition = new Vector2(640f, 175f);
            ScreenManager.AddScreen(waveSelectMenu_, e.PlayerIndex);
        }

        #endregion

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // waveSelectMenu_ stays null until an entry is chosen, and it holds the most recently
            // opened menu, so only that menu's trigger is checked.
            if (gotFocus_ && waveSelectMenu_ != null && waveSelectMenu_.StartWaveTrigger)
            {
                this.OnCancel((PlayerIndex)ControllingPlayer);
            }
        }
    }
}
