using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using ScreenManagement.Services;

namespace AlroZa.Screens.Menus
{
    /// <summary>
    /// This is the pause menu screen, which lets a local player
    /// pause the game and return to the main menu.
    /// </summary>
    class PauseMenuScreen : FancyMenuScreen
    {
        #region Initialization

        /// <summary>
        /// This must be set before any PauseMenuScreen is constructed, because the constructor
        /// fetches the sound service from it.
        /// </summary>
        public static GameServiceContainer GameServices;
        /// <summary>
        /// Constructs the pause menu screen.
        /// </summary>
        public PauseMenuScreen()
            : base("Paused")
        {
            TitleColor = Constants.MenuTitleColor;

            // Create our menu entries.

            FancyMenuEntry resumeGameMenuEntry = new FancyMenuEntry(this, "Resume Game");
            FancyMenuEntry powerUpCenterMenuEntry = new FancyMenuEntry(this, "PowerUp Center");
            FancyMenuEntry creatureSpawnerMenuEntry = new FancyMenuEntry(this, "Creature Spawner");
            FancyMenuEntry waveEditorMenuEntry = new FancyMenuEntry(this, "Wave Editor");
            FancyMenuEntry controlsEntry = new FancyMenuEntry(this, "View Help");
            FancyMenuEntry options = new FancyMenuEntry(this, "Options");
            FancyMenuEntry quitGameMenuEntry = new FancyMenuEntry(this, "Quit Game");

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            powerUpCenterMenuEntry.Selected += OnStartPowerUpSelected;
            creatureSpawnerMenuEntry.Selected += OnStartSpawnerSelected;
            waveEditorMenuEntry.Selected += OnStartWaveEditorSelected;
            controlsEntry.Selected += OnViewControlsSelected;
            options.Selected += OnOptionsSelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(controlsEntry);
            MenuEntries.Add(options);
            MenuEntries.Add(quitGameMenuEntry);
            // Any looping sound is stopped every time the pause menu is built.
            ISoundMaster soundMaster = GameServices.GetService(typeof(ISoundMaster)) as ISoundMaster;
            soundMaster.StopLoop();

        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to quit?");

            // Only Accepted is hooked, so cancelling the box triggers nothing here.
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer,
                                                new BackgroundScreen(),
                                                new MainMenuScreen());
        }

        private void OnStartSpawnerSelected(object sender, PlayerIndexEventArgs e)
        {
            CreatureSpawnerCenter screen = new CreatureSpawnerCenter();

            // The new screen is added before OnCancel closes this menu, so the spawner center
            // replaces the pause menu.
            ScreenManager.AddScreen(screen,e.PlayerIndex );

            OnCancel(e.PlayerIndex);
        }


        private void OnStartPowerUpSelected(object sender, PlayerIndexEventArgs e)
        {
            // All four player slots are checked and empty slots are skipped. A power-up screen
            // opens for each slot whose pad matches the selecting player, but it is registered
            // under ControllingPlayer.
            for (int i = 0; i < Constants.MaxPlayers; i++)
            {
                if (PlayerState.Players[i] != null && PlayerState.Players[i].XboxPlayerIndex == e.PlayerIndex)
                {
                    ScreenManager.AddScreen(new PowerUpCenter(PlayerState.Players[i].ControllingHero), ControllingPlayer);
                }
            }
        }

        private void OnStartWaveEditorSelected(object sender, PlayerIndexEventArgs e)
        {
            LoadWaveMenu loadWaveMenu = new LoadWaveMenu("Select Wave Pattern");

            // As with the spawner, the new screen is added first and then this menu is closed.
            ScreenManager.AddScreen(loadWaveMenu, e.PlayerIndex);

            OnCancel(e.PlayerIndex);
        }



        void OnViewControlsSelected(object sender, PlayerIndexEventArgs e)
        {

            // Help and options leave the pause menu open beneath them, unlike the spawner and wave
            // editor entries.
            ScreenManager.AddScreen(new HelpScreen(HelpScreen.Mode.IngamePause), e.PlayerIndex);
        }

        void OnOptionsSelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }
        #endregion

    }
}
