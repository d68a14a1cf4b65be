using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using ScreenManagement.Services;
using TorteNor;

namespace AlroZa.Screens.Menus
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    internal class MainMenuScreen : FancyMenuScreen
    {
        #region EVENTS + DELEGATES
        /// <summary>
        /// The events are static, so subscribers stay attached across all MainMenuScreen instances
        /// until they are removed.
        /// </summary>
        public delegate void dPurchaseGameTriggered(PlayerIndex playerIndex);
        public static event dPurchaseGameTriggered BuyGameEvent;

        public delegate void dMenuCanceled();
        public static event dMenuCanceled MenuCanceled;        
        #endregion

        #region SERVICES
        /// <summary>
        /// the game services that are created when the game is started up. 
        /// </summary>
        public static GameServiceContainer GameServices;
        #endregion

        #region INITIALIZATION
        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            : base("Main Menu")
        {                        
            TitleColor = Constants.MenuTitleColor;

            // Create menu entries
            FancyMenuEntry playGameMenuEntry = new FancyMenuEntry(this, "Play Game");
            FancyMenuEntry viewHiscoreMenuEntry = new FancyMenuEntry(this, "View Hiscores");
            FancyMenuEntry moreMenuEntry = new FancyMenuEntry(this, "More");
            FancyMenuEntry purchaseGameMenuEntry = new FancyMenuEntry(this, "Purchase Full Version");
            FancyMenuEntry debuggingMenuEntry = new FancyMenuEntry(this, "Debugging");
            FancyMenuEntry quitGameMenuEntry = new FancyMenuEntry(this, "Quit Game");

            // trigger event handlers
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            viewHiscoreMenuEntry.Selected += ViewHiscoreMenuEntrySelected;
            moreMenuEntry.Selected += MoreMenuEntrySelected;
            purchaseGameMenuEntry.Selected += PurchaseGameMenuEntrySelected;
            debuggingMenuEntry.Selected += DebuggingMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
            
            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(viewHiscoreMenuEntry);
            MenuEntries.Add(moreMenuEntry);
            // The purchase entry appears only in trial mode. Entries are shown in the order they
            // are added.
            if (GameState.IsTrialMode)
            {
                MenuEntries.Add(purchaseGameMenuEntry);
            }
            MenuEntries.Add(quitGameMenuEntry);                        

            // fade out background music
            ISoundMaster sound = GameServices.GetService(typeof(ISoundMaster)) as ISoundMaster;
            // GameServices must be assigned and must hold an ISoundMaster before this screen is
            // built. Otherwise the as-cast yields null and this call throws.
            sound.FadeOutMusic();
        }
        #endregion
        #region HANDLE INPUT
        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        private void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {                               
            this.ScreenManager.AddScreen(new GameModeSelectionMenu(), e.PlayerIndex);            
        }
        /// <summary>
        /// Event handler for when the View Hiscores menu entry is selected
        /// </summary>
        private void ViewHiscoreMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.AddScreen(new HiscoresScreen(), e.PlayerIndex);            
        }
        private void MoreMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.AddScreen(new MoreMenuScreen(), e.PlayerIndex);
        }
        private void PurchaseGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // With no subscriber, selecting purchase does nothing.
            if (BuyGameEvent != null)
            {                
                // Uses the controlling player rather than e.PlayerIndex. ControllingPlayer must
                // have a value, or .Value throws.
                BuyGameEvent(ControllingPlayer.Value);
            }
        }
        private void DebuggingMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(this.ScreenManager, true, e.PlayerIndex, new MenuDebugger());
        }
        private void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The game exits only through the Accepted handler. Nothing else is subscribed, so
            // declining leaves the game running.
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are your sure you want to quit the game?");
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            this.ScreenManager.AddScreen(confirmQuitMessageBox, e.PlayerIndex);            
        }
        /// <summary>
        /// Base OnCancel is not called. Cancel only raises MenuCanceled, and only when something
        /// listens.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            if (MenuCanceled != null)
            {
                MenuCanceled();
            }
            // nothing happens as there is no predecessor menu screen
        }
        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box. This exits the game.
        /// </summary>
        private void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }
        #endregion        
    }
}
