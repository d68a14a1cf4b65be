/*
 * Drives InputState and ScreenManager without a game, with hand-made keyboard, pad and mouse
 * states for the current and last frames. Keyboard slot 3 stands for PlayerIndex.Four. TestScreen
 * and TestComponent count the inputs, updates and removals they receive, so the manager's
 * stacking, focus, transition and removal rules can be checked frame by frame with Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using Xunit;

namespace AlroZa.Tests
{
    public class ScreenManagementTests
    {
        #region Helpers

        /// <summary>
        /// Builds a connected pad state with only the given buttons down.
        /// </summary>
        static GamePadState Pad(params Buttons[] buttons)
        {
            return new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f, buttons);
        }

        /// <summary>
        /// An InputState whose last frame had nothing pressed and all pads connected.
        /// </summary>
        static InputState Input()
        {
            // Both frames get connected, empty pads. A default GamePadState counts as
            // disconnected, and the pause rule tested below treats a pad that vanishes after being
            // connected as a pause.
            InputState input = new InputState();
            for (int i = 0; i < 4; i++)
            {
                input.LastGamePadStates[i] = Pad();
                input.CurrentGamePadStates[i] = Pad();
            }
            return input;
        }

        static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1));

        /// <summary>
        /// Counts HandleInput and OnRemove calls, and records the focus flag on each Update.
        /// </summary>
        class TestScreen : GameScreen
        {
            public int Inputs;
            public int Removed;
            public bool GotFocus;

            public TestScreen(bool popup = false, double offSeconds = 0)
            {
                IsPopup = popup;
                TransitionOffTime = TimeSpan.FromSeconds(offSeconds);
            }

            public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
            {
                // Read before the base Update runs, so the value is the flag as this frame's
                // update begins.
                GotFocus = gotFocus_;
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }

            public override void HandleInput(InputState input) { Inputs++; }

            /// <summary>
            /// Calls the base after counting so the screen's own removal work still runs. The count
            /// shows whether removal ran once or more.
            /// </summary>
            public override void OnRemove() { Removed++; base.OnRemove(); }
        }

        class TestComponent : ScreenComponent
        {
            public int Updates;
            /// <summary>
            /// Lets a test change the screen's component list from inside a component's own update.
            /// </summary>
            public Action OnUpdate;

            public override void Update(GameTime gameTime)
            {
                Updates++;
                if (OnUpdate != null)
                    OnUpdate();
            }
        }

        #endregion

        #region InputState

        [Fact]
        public void NewPressCountsOnceAndHeldKeysAndButtonsDoNot()
        {
            InputState input = Input();
            input.CurrentKeyboardStates[3] = new KeyboardState(Keys.Enter);
            // Pad index 1 is PlayerIndex.Two, which the null-player query below must report.
            input.CurrentGamePadStates[1] = Pad(Buttons.A);

            PlayerIndex who;
            Assert.True(input.IsNewKeyPress(Keys.Enter));
            // With no controlling player, every pad is checked, and the out value names the one
            // that pressed.
            Assert.True(input.IsNewButtonPress(Buttons.A, null, out who));
            Assert.Equal(PlayerIndex.Two, who);
            Assert.False(input.IsNewButtonPress(Buttons.A, PlayerIndex.One));

            // Next frame, still down: held, not new.
            input.LastKeyboardStates[3] = input.CurrentKeyboardStates[3];
            // Copying current into last models the next frame with the same keys and buttons down.
            input.LastGamePadStates[1] = input.CurrentGamePadStates[1];
            Assert.False(input.IsNewKeyPress(Keys.Enter));
            Assert.False(input.IsNewButtonPress(Buttons.A, null));
            Assert.True(input.IsKeyHeld(Keys.Enter, null, out who));
            Assert.True(input.IsButtonHeld(Buttons.A, PlayerIndex.Two));
            Assert.False(input.IsButtonHeld(Buttons.A, PlayerIndex.One));
        }

        [Fact]
        public void KeyboardIsPlayerFourAndMenuRulesReportWhoPressed()
        {
            InputState input = Input();
            input.CurrentKeyboardStates[3] = new KeyboardState(Keys.Space);

            PlayerIndex who;
            // Space counts as menu select, and the keyboard reports PlayerIndex.Four.
            Assert.True(input.IsMenuSelect(null, out who));
            Assert.Equal(PlayerIndex.Four, who);
            Assert.True(input.IsMenuSelect(PlayerIndex.Four));
            Assert.False(input.IsMenuSelect(PlayerIndex.One));

            // Nothing pressed: the out value is the controlling player, or the last index tried.
            Assert.False(input.IsMenuCancel(PlayerIndex.Two, out who));
            Assert.Equal(PlayerIndex.Two, who);
            Assert.False(input.IsMenuCancel(null, out who));
            Assert.Equal(PlayerIndex.Four, who);

            // One pad state holding B, DPadUp and the left stick left answers cancel, up and left
            // at once, and neither down nor right.
            input.CurrentGamePadStates[2] = Pad(Buttons.B, Buttons.DPadUp, Buttons.LeftThumbstickLeft);
            Assert.True(input.IsMenuCancel(null, out who));
            Assert.Equal(PlayerIndex.Three, who);
            Assert.True(input.IsMenuUp(PlayerIndex.Three));
            Assert.False(input.IsMenuDown(PlayerIndex.Three));
            Assert.True(input.IsMenuLeft(null));
            Assert.False(input.IsMenuRight(null));
        }

        [Fact]
        public void PauseIsEscapeForKeyboardStartOrBackForPadsAndPadDisconnect()
        {
            InputState input = Input();
            input.CurrentKeyboardStates[3] = new KeyboardState(Keys.Escape);
            // Escape belongs only to the keyboard player, Four.
            Assert.True(input.IsPauseGame(PlayerIndex.Four));
            Assert.False(input.IsPauseGame(PlayerIndex.One));

            input = Input();
            input.CurrentGamePadStates[0] = Pad(Buttons.Start);
            input.CurrentGamePadStates[1] = Pad(Buttons.Back);
            Assert.True(input.IsPauseGame(PlayerIndex.One));
            Assert.True(input.IsPauseGame(PlayerIndex.Two));
            Assert.False(input.IsPauseGame(PlayerIndex.Three));

            // A pad seen connected before and now gone pauses; one never connected does not.
            input = Input();
            // Marks pad Three as seen before; its default state below reads as disconnected.
            input.GamePadWasConnected[2] = true;
            input.CurrentGamePadStates[2] = new GamePadState();
            input.CurrentGamePadStates[3] = new GamePadState();
            Assert.True(input.IsPauseGame(PlayerIndex.Three));
            // Pad Four is also disconnected but was never marked as connected, so it does not
            // pause.
            Assert.False(input.IsPauseGame(PlayerIndex.Four));
            // With no player given, any player's pause counts, here Three's.
            Assert.True(input.IsPauseGame(null));
        }

        [Fact]
        public void MouseClickIsNewOnlyOnTheFirstFrameAndDeltaIsTheMove()
        {
            InputState input = new InputState();
            input.LastMouseState = new MouseState(10, 10, 0, ButtonState.Released, ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released);
            input.CurrentMouseState = new MouseState(13, 6, 0, ButtonState.Pressed, ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released);

            Assert.True(input.IsNewLeftMouseButtonPress());
            Assert.False(input.IsNewRightMouseButtonPress());
            // The delta is current minus last: (13 − 10, 6 − 10) = (3, −4).
            Assert.Equal(new Vector2(3, -4), input.MouseDelta);

            // With both frames equal, the press is held rather than new, and the delta is zero.
            input.LastMouseState = input.CurrentMouseState;
            Assert.False(input.IsNewLeftMouseButtonPress());
            Assert.Equal(Vector2.Zero, input.MouseDelta);
        }

        #endregion

        #region ScreenManager and GameScreen

        [Fact]
        public void OnlyTheTopScreenGetsInputAndAPopupDoesNotCover()
        {
            ScreenManager manager = new ScreenManager(null);
            TestScreen bottom = new TestScreen();
            TestScreen popup = new TestScreen(popup: true);
            manager.AddScreen(bottom, PlayerIndex.Two);
            manager.AddScreen(popup);

            manager.Update(Frame);
            // Only the topmost screen receives input, so the popup is handled and the bottom
            // screen is not.
            Assert.Equal(1, popup.Inputs);
            Assert.Equal(0, bottom.Inputs);
            // A popup does not cover, so the bottom screen stays Active, but IsActive is false
            // because another screen has focus.
            Assert.Equal(ScreenState.Active, bottom.ScreenState);
            Assert.False(bottom.IsActive);

            // A full screen on top covers those beneath it.
            TestScreen top = new TestScreen();
            manager.AddScreen(top);
            manager.Update(Frame);
            Assert.Equal(1, top.Inputs);
            Assert.Equal(1, popup.Inputs);
            // The full screen on top hides both screens below it, and only it takes input; the
            // popup's count stays at 1.
            Assert.Equal(ScreenState.Hidden, popup.ScreenState);
            Assert.Equal(ScreenState.Hidden, bottom.ScreenState);
            Assert.True(manager.ContainsScreen<TestScreen>());
        }

        [Fact]
        public void ExitScreenRemovesAtOnceWithoutTransitionOtherwiseAfterIt()
        {
            ScreenManager manager = new ScreenManager(null);
            TestScreen quick = new TestScreen();
            TestScreen slow = new TestScreen(offSeconds: 0.2);
            manager.AddScreen(slow);
            manager.AddScreen(quick);
            TestComponent component = new TestComponent();
            quick.AddComponent(component);

            // With zero transition-off time, the screen is removed immediately, OnRemove runs once
            // and its components are cleared.
            quick.ExitScreen();
            Assert.Single(manager.GetScreens());
            Assert.Equal(1, quick.Removed);
            Assert.Empty(quick.Components);

            manager.Update(Frame);
            slow.ExitScreen();
            manager.Update(Frame);
            // The transition-off time is 0.2 s and each frame is 0.1 s, so the screen is still
            // transitioning after one update and gone after the second.
            Assert.Equal(ScreenState.TransitionOff, slow.ScreenState);
            Assert.Single(manager.GetScreens());
            manager.Update(Frame);
            Assert.Empty(manager.GetScreens());

            // Removing again is harmless.
            manager.RemoveScreen(slow);
            // Removing a screen that is already gone does not call OnRemove again.
            Assert.Equal(1, slow.Removed);
        }

        [Fact]
        public void InitializeRemovesEveryScreen()
        {
            ScreenManager manager = new ScreenManager(null);
            TestScreen a = new TestScreen();
            TestScreen b = new TestScreen();
            manager.AddScreen(a);
            manager.AddScreen(b);

            // Initialize clears the stack and calls OnRemove once on each screen it held.
            manager.Initialize();

            Assert.Empty(manager.GetScreens());
            Assert.Equal(1, a.Removed);
            Assert.Equal(1, b.Removed);
        }

        [Fact]
        public void GotFocusOnlyWhenFocusComesBack()
        {
            ScreenManager manager = new ScreenManager(null);
            TestScreen screen = new TestScreen();
            manager.AddScreen(screen);

            manager.Update(Frame);
            // The first update after adding does not count as gaining focus.
            Assert.False(screen.GotFocus);

            TestScreen popup = new TestScreen(popup: true);
            manager.AddScreen(popup);
            manager.Update(Frame);
            Assert.False(screen.GotFocus);

            popup.ExitScreen();
            manager.Update(Frame);
            // Focus returns in the frame after the popup leaves, and the flag drops again the
            // frame after that.
            Assert.True(screen.GotFocus);
            manager.Update(Frame);
            Assert.False(screen.GotFocus);
        }

        [Fact]
        public void ComponentsUpdateWhileActiveOrAlwaysUpdateAndMayChangeDuringUpdate()
        {
            ScreenManager manager = new ScreenManager(null);
            TestScreen screen = new TestScreen();
            manager.AddScreen(screen);

            TestComponent added = new TestComponent();
            TestComponent first = new TestComponent();
            // The component removes itself and adds another during its own update.
            first.OnUpdate = () =>
            {
                screen.RemoveComponent(first);
                screen.AddComponent(added);
            };
            screen.AddComponent(first);
            // Loaded turns true when the component is added and false once it is removed, as
            // asserted after the update.
            Assert.True(first.Loaded);

            manager.Update(Frame);
            Assert.Equal(1, first.Updates);
            // A component added mid-update is not updated in the same frame.
            Assert.Equal(0, added.Updates);
            Assert.Equal(new List<ScreenComponent> { added }, screen.Components);
            Assert.False(first.Loaded);

            // Covered by a screen with focus: no updates unless AlwaysUpdate.
            manager.AddScreen(new TestScreen(popup: true));
            // The popup takes focus, so the screen's components are skipped until AlwaysUpdate is
            // set.
            manager.Update(Frame);
            Assert.Equal(0, added.Updates);
            screen.AlwaysUpdate = true;
            manager.Update(Frame);
            Assert.Equal(1, added.Updates);
        }

        #endregion
    }
}
