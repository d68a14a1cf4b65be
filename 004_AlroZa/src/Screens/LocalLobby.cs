/*
 * A four-slot local lobby where players join, pick a character class and mark themselves ready
 * with a keyboard, mouse or gamepad; the game starts once, as soon as every occupied slot is
 * ready. Players are kept in the shared PlayerState.Players array, which uses the same index as
 * lobbySlots_. Slot 0 always holds the player who was already there before the lobby opened, and
 * the constructor clears slots 1–3. Each input is matched to the slot whose player has that
 * XboxPlayerIndex, and keyboard and mouse input always counts as PlayerIndex.Four. A class chosen
 * by a ready player is removed from AvailableClasses and put back when that player cancels.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using Microsoft.Xna.Framework.Audio;
using MiroDor;
using MiroDor.Graphics;
using AlroZa.Creatures;
using AlroZa.ScreenComponents;
using TorteNor;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AlroZa.Screens
{
    class LocalLobby : GameScreen
    {
        #region Fields
        /// <summary>
        /// Indexed the same way as PlayerState.Players; slot i shows player i.
        /// </summary>
        private LocalLobbySlot[] lobbySlots_ = new LocalLobbySlot[4];
        private Vector2[] lobbyPositions_ = new Vector2[4];
        private Texture2D background_;
        /// <summary>
        /// In trial mode only Gunner and Rogue are added.
        /// </summary>
        private List<CharacterClass> availableClasses_ = new List<CharacterClass>();
        private string gameMode_;
        /// <summary>
        /// Makes sure GameStarter.StartGame is called only once, even though the all-ready check
        /// stays true on later frames.
        /// </summary>
        private bool startedGame_ = false;
        #endregion

        #region Properties
        public List<CharacterClass> AvailableClasses
        {
            get { return this.availableClasses_; }
            set { this.availableClasses_ = value; }
        }
        #endregion

        public LocalLobby(string gameMode)
        {
            this.gameMode_ = gameMode;
            // Starts at 1 so the player in slot 0 is kept.
            for (int i = 1; i < 4; ++i)
            {
                PlayerState.Players[i] = null;
            }
            AvailableClasses.Add(CharacterClass.Gunner);
            AvailableClasses.Add(CharacterClass.Rogue);
            if (!GameState.IsTrialMode)
            {
                AvailableClasses.Add(CharacterClass.Mage);
                AvailableClasses.Add(CharacterClass.Priestess);
            }
            TransitionOnTime = TimeSpan.FromSeconds(0.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);
        }
        
        public override void LoadContent()
        {
            base.LoadContent();

            this.background_ = ContentManager.Load<Texture2D>("Graphics/Screens/localLobbyBackground");

            // The columns are 295 pixels apart. HandleMouseInput depends on these X values rising
            // from slot to slot.
            this.lobbyPositions_[0] = new Vector2(55, 25);
            this.lobbyPositions_[1] = new Vector2(350, 25);
            this.lobbyPositions_[2] = new Vector2(645, 25);
            this.lobbyPositions_[3] = new Vector2(940, 25);
            for (int i = 0; i < 4; ++i)
            {
                lobbySlots_[i] = new LocalLobbySlot(i, lobbyPositions_[i], this);
                this.AddComponent(lobbySlots_[i]);
            }
            // Slot 0 is active from the start and is given the existing Players[0].
            lobbySlots_[0].Active = true;
            lobbySlots_[0].Player = PlayerState.Players[0];
        }
        
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null,
                Resolution.GetTransformationMatrix());

            spriteBatch.Draw(this.background_, Vector2.Zero, Color.White);
            spriteBatch.End();

            // The slots are drawn after the background's sprite batch has ended, and the fade
            // comes last so it covers both.
            for (int i = 0; i < 4; ++i)
            {
                lobbySlots_[i].Draw();
            }

            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(TransitionPosition);

        }

        public override void HandleInput(InputState input)
        {
            HandleGamepadInput(input);
            HandleKeyboardInput(input);
            HandleMouseInput(input);
        }

        private void HandleKeyboardInput(InputState input)
        {
            // Keyboard input always uses PlayerIndex.Four, so it shares a slot with any gamepad on
            // that index.
            PlayerIndex pI = PlayerIndex.Four;
            // Else-if chains act on only one key per frame.
            if (input.IsNewKeyPress(Keys.Escape))
            {
                PlayerCancels(pI);
            } 
            else if (input.IsNewKeyPress(Keys.Enter))
            {
                PlayerPressesStart(pI, true);
            }
            else if (input.IsNewKeyPress(Keys.D) || input.IsNewKeyPress(Keys.Right))
            {
                PlayerSelectsNextClass(pI);                
            }
            else if (input.IsNewKeyPress(Keys.A) || input.IsNewKeyPress(Keys.Left))
            {
                PlayerSelectsPreviousClass(pI);
            }
        }

        private void HandleMouseInput(InputState input)
        {
            if (input.IsNewLeftMouseButtonPress() ||
                input.IsNewRightMouseButtonPress())
            {
                Vector2 mousePosition = Resolution.Unproject(
                    new Vector2(Mouse.GetState().X, Mouse.GetState().Y));

                // The click goes to slot i − 1 for the first slot i whose left edge is at or to
                // the right of the mouse. Example: x = 500 passes 350 but not 645, so slot 1 gets
                // it. Past 940 no slot matches here, and slot 3 gets it below.
                for (int i = 1; i < lobbySlots_.Length; ++i)
                {
                    if (mousePosition.X <= lobbyPositions_[i].X)
                    {
                        // A click that the slot reports as handled is treated like pressing Enter
                        // with the keyboard.
                        if (lobbySlots_[i - 1].MouseClick(mousePosition))
                        {
                            PlayerPressesStart(PlayerIndex.Four, true);
                        }
                        return;
                    }
                }
                if (lobbySlots_[3].MouseClick(mousePosition))
                {
                    PlayerPressesStart(PlayerIndex.Four, true);
                }
            }
        }

        private void HandleGamepadInput(InputState input)
        {
            PlayerIndex pI;
            // If the first call finds nothing, the second call overwrites pI, so pI always names
            // the controller that pressed the matching button.
            if (input.IsNewButtonPress(Buttons.B, null, out pI) ||
                input.IsNewButtonPress(Buttons.Back, null, out pI))
            {
                PlayerCancels(pI);
            }
            else if (input.IsNewButtonPress(Buttons.Start, null, out pI) ||
                input.IsNewButtonPress(Buttons.A, null, out pI))
            {
                PlayerPressesStart(pI, false);
            }
            else if (input.IsNewButtonPress(Buttons.RightTrigger, null, out pI) ||
                input.IsNewButtonPress(Buttons.DPadRight, null, out pI))
            {
                PlayerSelectsNextClass(pI);
            }
            else if (input.IsNewButtonPress(Buttons.LeftTrigger, null, out pI) ||
                input.IsNewButtonPress(Buttons.DPadLeft, null, out pI))
            {
                PlayerSelectsPreviousClass(pI);
            }
        }

        private void PlayerSelectsPreviousClass(PlayerIndex pI)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (PlayerState.Players[i] != null
                    && PlayerState.Players[i].XboxPlayerIndex == pI)
                {
                    lobbySlots_[i].PreviousClass();
                }
            }
        }

        private void PlayerSelectsNextClass(PlayerIndex pI)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (PlayerState.Players[i] != null
                    && PlayerState.Players[i].XboxPlayerIndex == pI)
                {
                    lobbySlots_[i].NextClass();
                }
            }
        }

        /// <summary>
        /// A player already seated with this index locks in their class, and that class leaves the
        /// pool. Otherwise, outside trial mode, the index joins in the first empty slot; if every
        /// slot is taken, nothing happens.
        /// </summary>
        private void PlayerPressesStart(PlayerIndex pI, bool isUsingKeyboard)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (PlayerState.Players[i] != null
                    && PlayerState.Players[i].XboxPlayerIndex == pI)
                {
                    lobbySlots_[i].SelectClass();
                    // List.Remove takes out only the first matching entry, and does nothing if the
                    // class is not in the list.
                    this.AvailableClasses.Remove(lobbySlots_[i].SelectedClass);
                    return;
                }
            }

            if (!GameState.IsTrialMode)
            {
                for (int i = 0; i < 4; ++i)
                {
                    if (PlayerState.Players[i] == null)
                    {
                        PlayerState.Players[i] = new Player();  // Add new player
                        Player player = PlayerState.Players[i];
                        player.IsUsingKeyboard = isUsingKeyboard;
                        if (player.IsUsingKeyboard)
                        {
                            // When a keyboard player joins, the mouse cursor is shown so slots can
                            // also be clicked.
                            ScreenManager.Game.IsMouseVisible = true;
                        }
                        player.XboxPlayerIndex = pI;
                        lobbySlots_[i].Active = true;
                        lobbySlots_[i].Player = player;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Cancel works in order: a ready player un-readies and gets their class back in the pool;
        /// if not, player 0 while unready goes back to the main menu; if not, a joined player in
        /// slots 1–3 leaves the lobby.
        /// </summary>
        private void PlayerCancels(PlayerIndex pI)
        {
            for (int i = 0; i < 4; ++i)
            {
                if (PlayerState.Players[i] != null
                    && PlayerState.Players[i].XboxPlayerIndex == pI
                    && lobbySlots_[i].Ready)
                {
                    lobbySlots_[i].UnselectClass();
                    AvailableClasses.Add(lobbySlots_[i].SelectedClass);
                    return;
                }
            }
            // Players[0] is used with no null check, so slot 0 must hold a player before this
            // runs.
            if (PlayerState.Players[0].XboxPlayerIndex == pI && !lobbySlots_[0].Ready)
            { 
                LoadingScreen.Load(ScreenManager, false, ControllingPlayer,
                            new BackgroundScreen(),
                            new Screens.Menus.MainMenuScreen());
                return;
            }
            for (int i = 1; i < 4; ++i)
            {
                if (PlayerState.Players[i] != null
                    && PlayerState.Players[i].XboxPlayerIndex == pI)
                {
                    // Clearing the player and deactivating the slot frees it for the next player
                    // who joins.
                    PlayerState.Players[i] = null;
                    lobbySlots_[i].Active = false;
                }
            }
        }
        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (CheckAllReady() && !startedGame_)
            {
                // The class is copied from all four slots, including empty ones; GameStarter gets
                // the matching Players array, where empty slots are null.
                CharacterClass[] classes = new CharacterClass[4];
                for (int i = 0; i < 4; ++i)
                {
                    classes[i] = lobbySlots_[i].SelectedClass;
                }
                GameStarter.StartGame(ScreenManager, ControllingPlayer, gameMode_, PlayerState.Players, classes);                  
                startedGame_ = true;
            }
        }

        /// <summary>
        /// Empty slots are skipped, so the lobby counts as ready when every seated player is ready.
        /// </summary>
        private bool CheckAllReady()
        {
            for (int i = 0; i < 4; ++i)
            {
                if (PlayerState.Players[i] != null
                    && !lobbySlots_[i].Ready)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
