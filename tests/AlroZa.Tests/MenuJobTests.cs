using System;
using System.IO;
using System.Linq;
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
    /// Quit Game in the pause menu asked first.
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

        /// <summary>
        /// Stands for the match beneath the pause menu.
        /// </summary>
        class Match : GameScreen
        {
        }

        [Fact]
        public void QuitGameInThePauseMenuIsAskedFirstAndAcceptReachesTheMainMenu()
        {
            // The loading screen needs a game; SDL's dummy driver makes one without a window.
            Environment.SetEnvironmentVariable("SDL_VIDEODRIVER", "dummy");
            using (Game game = new Game())
            {
                PauseMenuScreen.GameServices = MainMenuScreen.GameServices = new GameServiceContainer();
                PauseMenuScreen.GameServices.AddService(typeof(ISoundMaster), DispatchProxy.Create<ISoundMaster, GameFixture.Silent>());
                ScreenManager manager = new ScreenManager(game);
                Match match = new Match();
                PauseMenuScreen pause = new PauseMenuScreen();
                manager.AddScreen(match, PlayerIndex.Four);
                manager.AddScreen(pause, PlayerIndex.Four);

                Press(pause, Keys.Up);          // Quit Game, the last entry
                Press(pause, Keys.Enter);
                Press(manager.GetScreens().Last(), Keys.Escape);
                for (int i = 0; i < 5; i++)
                {
                    manager.Update(Frame);
                }
                Assert.Equal(new GameScreen[] { match, pause }, manager.GetScreens());

                Press(pause, Keys.Enter);
                Press(manager.GetScreens().Last(), Keys.Enter);
                for (int i = 0; i < 20 && !manager.ContainsScreen<MainMenuScreen>(); i++)
                {
                    manager.Update(Frame);
                    if (manager.GetScreens().Length == 1)
                    {
                        manager.Draw(Frame);    // only the loading screen is left
                    }
                }
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                    manager.GetScreens().Select(screen => screen.GetType()));
            }
        }
    }
}
