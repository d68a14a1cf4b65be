/*
 * Builds one entry per game mode that GameModeLoader reports and marks a mode unselectable if it
 * needs the full version during trial or if its nonzero unlock index is not yet unlocked. A
 * selected mode goes either to a lobby or straight into a game.
 */
using System;
using System.Collections.Generic;
using ScreenManagement;

namespace AlroZa.Screens.Menus
{
    class GameModeSelectionMenu : FancyMenuScreen
    {
        /// <summary>
        /// This must be assigned before the menu is built whenever any mode has a nonzero
        /// UnlockIndex, because the constructor then reads its UnlockIndexes.
        /// </summary>
        public static Misc.GameSettings GameSettings;

        public GameModeSelectionMenu()
            : base("Select Game Mode")
        {
            TitleColor = Constants.MenuTitleColor;

            List<string> gameModes = GameModeLoader.GetGameModes();

            for (int i = 0; i < gameModes.Count; i++)
            {
                Misc.GameModeSettings settings = GameModeLoader.GetGameModeByName(gameModes[i]);

                var entry = new FancyMenuEntry(this, "");
                entry.Description = settings.Description;
                bool selectable = true;

                string text = gameModes[i];

                if (settings.FullVersionRequired && GameState.IsTrialMode)
                {
                    text += " (Not in Trial)";
                    selectable = false;
                }

                // Both suffixes can stack, as in "Name (Not in Trial) (Locked)", and a locked mode
                // shows its UnlockText in place of its description.
                if (settings.UnlockIndex != 0 && !GameSettings.UnlockIndexes.Contains(settings.UnlockIndex))
                {
                    text += " (Locked)";
                    selectable = false;
                    entry.Description = settings.UnlockText;
                }

                // Unselectable entries get no Selected handler, so choosing them does nothing.
                if (selectable)
                    entry.Selected += EntrySelected;

                entry.Text = text;
                entry.Id = i;
                // Info keeps the bare mode name, without suffixes, for the lookup in
                // EntrySelected.
                entry.Info = gameModes[i];
                MenuEntries.Add(entry);
            }
        }

        void EntrySelected(object sender, PlayerIndexEventArgs e)
        {
            var entry = (MenuEntry)sender;
            Misc.GameModeSettings gameMode = GameModeLoader.GetGameModeByName(entry.Info);
            // Modes without preset character classes go through a loading screen to a local lobby,
            // while modes with presets start the game directly for the current players.
            if (gameMode.PresetCharacterClasses == null)
            {
                LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new LocalLobby(entry.Info));
            }
            else
            {
                GameStarter.StartGame(ScreenManager, ControllingPlayer, entry.Info,
                    PlayerState.Players, gameMode.PresetCharacterClasses);
            }
        }
    }
}
