using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AlroZa.Screens;
using AlroZa.Screens.Menus;
using ScreenManagement;
using TorteNor.WaveControl;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// The wave editor's developer screens (issue 9, jobs D3 and D5) driven through InputState
    /// and a ScreenManager without a game: waves added and deleted, subwaves added and edited.
    /// </summary>
    [Collection("Playfield")]
    public class DeveloperScreenTests
    {
        #region Fixture

        /// <summary>
        /// One frame in which the keyboard player (PlayerIndex.Four) newly presses the key.
        /// </summary>
        static void Press(GameScreen screen, Keys key)
        {
            InputState input = new InputState();
            input.CurrentKeyboardStates[3] = new KeyboardState(key);
            screen.HandleInput(input);
        }

        /// <summary>
        /// One frame in which pad Four newly presses the button.
        /// </summary>
        static void Press(GameScreen screen, Buttons button)
        {
            InputState input = new InputState();
            input.CurrentGamePadStates[3] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button);
            screen.HandleInput(input);
        }

        #endregion

        [Fact]
        public void WaveSelectMenuAddsWavesAndPadXDeletesTheSelectedOne()
        {
            WavePattern pattern = new WavePattern();
            WaveSelectMenu menu = new WaveSelectMenu(pattern, 'A');
            new ScreenManager(null).AddScreen(menu, PlayerIndex.Four);

            Press(menu, Keys.Enter);            // "Add Wave", twice
            Press(menu, Keys.Enter);
            Assert.Equal(new[] { 1, 2 }, pattern.Waves.Select(w => w.Id));

            for (int i = 0; i < 3; i++)
            {
                Press(menu, Keys.Down);         // past "Show Graphs" and the separator to "Wave #1"
            }
            Press(menu, Buttons.X);
            Assert.Equal(2, Assert.Single(pattern.Waves).Id);

            // A menu that no player controls takes X from any pad.
            WaveSelectMenu open = new WaveSelectMenu(pattern, 'A');
            new ScreenManager(null).AddScreen(open, null);
            for (int i = 0; i < 3; i++)
            {
                Press(open, Keys.Down);
            }
            InputState padTwo = new InputState();
            padTwo.CurrentGamePadStates[1] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.X);
            open.HandleInput(padTwo);
            Assert.Empty(pattern.Waves);
        }

        [Fact]
        public void SubwaveViewerAddsASubwaveWhoseEditorWritesBackOnlyOnSelect()
        {
            GameFixture.LoadGameData();
            Wave wave = new Wave();
            ScreenManager manager = new ScreenManager(null);
            SubwaveViewer viewer = new SubwaveViewer(wave);
            manager.AddScreen(viewer, PlayerIndex.Four);

            Press(viewer, Keys.Enter);          // "Add Subwave"
            SubWave subWave = Assert.Single(wave.SubWaves);
            int start = subWave.TimePoint;
            Press(viewer, Keys.Down);

            // Cancel discards the edit.
            Press(viewer, Keys.Enter);
            SubwaveEditor editor = Assert.IsType<SubwaveEditor>(manager.GetScreens().Last());
            Press(editor, Keys.Right);
            Press(editor, Keys.Escape);
            Assert.Equal(start, subWave.TimePoint);

            // Select keeps it: the time point gains 1 (Right) and 10 (RB), the amount 1.
            Press(viewer, Keys.Enter);
            editor = Assert.IsType<SubwaveEditor>(manager.GetScreens().Last());
            Press(editor, Keys.Right);
            Press(editor, Buttons.RightShoulder);
            Press(editor, Keys.Down);
            Press(editor, Keys.Down);
            Press(editor, Keys.Down);
            Press(editor, Keys.Right);
            Press(editor, Keys.Enter);
            Assert.Equal(start + 11, subWave.TimePoint);
            Assert.Equal(2, subWave.Amount);
        }
    }
}
