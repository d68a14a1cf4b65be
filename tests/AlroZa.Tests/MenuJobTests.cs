using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AlroZa.Misc;
using AlroZa.Screens;
using AlroZa.Screens.Menus;
using MiroDor.Storage;
using ScreenManagement;
using ScreenManagement.Services;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// The menus (issue 9, jobs J5, J15 and J19) driven by keys through InputState and a
    /// ScreenManager without a game: main menu back to the splash, options kept in settings.xml,
    /// quit asked first.
    /// </summary>
    [Collection("Playfield")]
    public class MenuJobTests
    {
        #region Fixture

        static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1));

        /// <summary>
        /// One frame in which the keyboard player (PlayerIndex.Four) newly presses the key while
        /// the screen is on top, as ScreenManager.Update hands the input on.
        /// </summary>
        static void Press(GameScreen screen, Keys key)
        {
            InputState input = new InputState();
            input.CurrentKeyboardStates[3] = new KeyboardState(key);
            screen.HandleInput(input);
        }

        #endregion

        [Fact]
        public void CancelOnTheMainMenuGoesBackToTheSplash()
        {
            MainMenuScreen.GameServices = new GameServiceContainer();
            MainMenuScreen.GameServices.AddService(typeof(ISoundMaster), DispatchProxy.Create<ISoundMaster, GameFixture.Silent>());
            MainMenuScreen menu = new MainMenuScreen();
            new ScreenManager(null).AddScreen(menu, PlayerIndex.Four);
            int canceled = 0;
            MainMenuScreen.dMenuCanceled back = () => canceled++;
            MainMenuScreen.MenuCanceled += back;
            try
            {
                Press(menu, Keys.Escape);
            }
            finally
            {
                MainMenuScreen.MenuCanceled -= back;
            }
            Assert.Equal(1, canceled);
        }

        [Fact]
        public void OptionsChangedInTheMenuAreSavedWhenItClosesAndLoadBack()
        {
            StorageDeviceHandling.SharedSaveDevice = new EasyStorage.SharedSaveDevice();
            OptionsMenuScreen.Sound = DispatchProxy.Create<ISoundMaster, GameFixture.Silent>();
            OptionsMenuScreen.GameSettings = new GameSettings { MusicVolume = 0.5f, SfxVolume = 1f, ShowIngameHelp = true };
            // The player's own settings.xml is put back afterwards.
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SavedGames", "Zenvibex-UL", "settings.xml");
            byte[] kept = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                ScreenManager manager = new ScreenManager(null);
                OptionsMenuScreen options = new OptionsMenuScreen();
                manager.AddScreen(options, PlayerIndex.Four);

                Press(options, Keys.Enter);     // SFX: off
                Press(options, Keys.Down);
                Press(options, Keys.Right);     // Music Volume: 60
                Press(options, Keys.Down);
                Press(options, Keys.Enter);     // Auto-Show Help: off
                Press(options, Keys.Escape);    // closes; OnRemove saves
                for (int i = 0; i < 10; i++)
                {
                    manager.Update(Frame);
                }

                Assert.False(manager.ContainsScreen<OptionsMenuScreen>());
                GameSettings loaded = Savegame.LoadData<GameSettings>("settings.xml");
                Assert.Equal((0f, 0.6f, false), (loaded.SfxVolume, loaded.MusicVolume, loaded.ShowIngameHelp));
            }
            finally
            {
                if (kept != null)
                {
                    File.WriteAllBytes(file, kept);
                }
                else
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void QuitIsAskedFirstAndOnlyAcceptQuits()
        {
            ScreenManager manager = new ScreenManager(null);
            int accepted = 0;
            MessageBoxScreen cancelled = new MessageBoxScreen("Quit?");
            cancelled.Accepted += (s, e) => accepted++;
            manager.AddScreen(cancelled, PlayerIndex.Four);
            Press(cancelled, Keys.Escape);
            Assert.Equal(0, accepted);

            MessageBoxScreen box = new MessageBoxScreen("Quit?");
            PlayerIndex? who = null;
            box.Accepted += (s, e) => who = e.PlayerIndex;
            manager.AddScreen(box, PlayerIndex.Four);
            Press(box, Keys.Enter);
            Assert.Equal(PlayerIndex.Four, who);
            Assert.True(box.IsExiting);
        }
    }
}
