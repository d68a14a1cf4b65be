using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ScreenManagement
{
    /// <summary>
    /// Reads the keyboard, the mouse and the four gamepads once per frame and keeps this frame's
    /// and last frame's states, so a new press can be told from a held one. The one keyboard and
    /// the mouse belong to PlayerIndex.Four: the keyboard state is kept at that index only, so a
    /// key counts for controllingPlayer null or Four and reports Four. A null controllingPlayer
    /// accepts input from any player; the out parameter then tells which player pressed (or the
    /// last index tried when nobody did).
    /// </summary>
    public class InputState
    {
        #region Members

        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        /// <summary>
        /// True for a pad once it has been seen connected.
        /// </summary>
        public readonly bool[] GamePadWasConnected;

        public MouseState CurrentMouseState;
        public MouseState LastMouseState;

        #endregion

        #region Constructor

        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Mouse movement since the last frame.
        /// </summary>
        public Vector2 MouseDelta
        {
            get
            {
                return new Vector2(CurrentMouseState.X - LastMouseState.X, CurrentMouseState.Y - LastMouseState.Y);
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Moves this frame's states to last and reads the devices.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }

            CurrentKeyboardStates[(int)PlayerIndex.Four] = Keyboard.GetState();

            LastMouseState = CurrentMouseState;
            CurrentMouseState = Mouse.GetState();
        }

        #endregion

        #region Keys and Buttons

        /// <summary>
        /// A key pressed this frame that was up last frame, by any player.
        /// </summary>
        public bool IsNewKeyPress(Keys key)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(key, null, out playerIndex);
        }

        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(key, controllingPlayer, out playerIndex);
        }

        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key);
            }

            return IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                   IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                   IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                   IsNewKeyPress(key, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// A key down this frame, whether or not it was down last frame.
        /// </summary>
        public bool IsKeyHeld(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                return CurrentKeyboardStates[(int)playerIndex].IsKeyDown(key);
            }

            return IsKeyHeld(key, PlayerIndex.One, out playerIndex) ||
                   IsKeyHeld(key, PlayerIndex.Two, out playerIndex) ||
                   IsKeyHeld(key, PlayerIndex.Three, out playerIndex) ||
                   IsKeyHeld(key, PlayerIndex.Four, out playerIndex);
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(button, controllingPlayer, out playerIndex);
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button);
            }

            return IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// A button down this frame, whether or not it was down last frame.
        /// </summary>
        public bool IsButtonHeld(Buttons button, PlayerIndex? controllingPlayer)
        {
            if (controllingPlayer.HasValue)
                return CurrentGamePadStates[(int)controllingPlayer.Value].IsButtonDown(button);

            for (int i = 0; i < MaxInputs; i++)
            {
                if (CurrentGamePadStates[i].IsButtonDown(button))
                    return true;
            }

            return false;
        }

        #endregion

        #region Menu

        /// <summary>
        /// Space, Enter, A or Start.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsMenuSelect(controllingPlayer, out playerIndex);
        }

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape, B or Back.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsMenuCancel(controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Up arrow, DPad up or left stick up.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Down arrow, DPad down or left stick down.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Left arrow, DPad left or left stick left.
        /// </summary>
        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsMenuLeft(controllingPlayer, out playerIndex);
        }

        public bool IsMenuLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Right arrow, DPad right or left stick right.
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsMenuRight(controllingPlayer, out playerIndex);
        }

        public bool IsMenuRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape for the keyboard player (Four), Start or Back on a pad, or a pad that was
        /// connected and is not any more.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            if (IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex))
                return true;

            for (int i = 0; i < MaxInputs; i++)
            {
                if (controllingPlayer.HasValue && (int)controllingPlayer.Value != i)
                    continue;

                if (GamePadWasConnected[i] && !CurrentGamePadStates[i].IsConnected)
                    return true;
            }

            return false;
        }

        #endregion

        #region Mouse

        public bool IsNewLeftMouseButtonPress()
        {
            return CurrentMouseState.LeftButton == ButtonState.Pressed &&
                   LastMouseState.LeftButton == ButtonState.Released;
        }

        public bool IsNewRightMouseButtonPress()
        {
            return CurrentMouseState.RightButton == ButtonState.Pressed &&
                   LastMouseState.RightButton == ButtonState.Released;
        }

        #endregion
    }
}
