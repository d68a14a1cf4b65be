/*
 * Runs the end-of-game screen as a small state machine. If any hero reached a hiscore, it pauses
 * two seconds, asks each such hero for a name through input box screens, then saves hiscores and
 * shows results; otherwise it goes straight to saving. A win also unlocks game mode index 1. The
 * static Sound, GameSettings and HiscoresSet fields must be set before construction, because the
 * constructor uses the first two and Update saves the third.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using ScreenManagement.Services;
using MiroDor;
using MiroDor.Graphics;
using TorteNor;
using AlroZa.Creatures;
using AlroZa.Misc;
using AlroZa.Screens.Menus;

namespace AlroZa.Screens
{
    class GameOver : GameScreen
    {
        public static GameSettings GameSettings;
        public static ISoundMaster Sound;
        public static HiscoresSet HiscoresSet;

        /// <summary>
        /// The flow runs from InitialPause to NamingHeroes, loops through WaitingForInput and back
        /// for each name, then goes to SaveScores and ShowingResults. SaveScores lasts exactly one
        /// Update.
        /// </summary>
        private enum Mode
        {
            InitialPause,
            NamingHeroes,
            WaitingForInput,
            SaveScores,
            ShowingResults,
        }

        private SpriteFont captionFont_;
        private SpriteFont font_;

        private Vector2 position_ = new Vector2(20, 20);
        private List<Hero> players_;

        /// <summary>
        /// Recomputed on every NamingHeroes pass, and true while some hiscore hero still holds the
        /// placeholder name.
        /// </summary>
        private bool unnamedPlayers_;
        private bool success_;
        private bool unlockedGameModes_;

        private Mode mode_;
        private TimeSpan reactToInputCountDown_;
        private TimeSpan initialPauseTime_;
        private bool canQuitScreen_;

        public GameOver(List<Hero> players, bool success)
        {
            players_ = players;
            success_ = success;
            // Counted down only once results are shown, by UpdateResultDisplay.
            reactToInputCountDown_ = new TimeSpan(0, 0, 2);
            Sound.StopLoop();

            // The unlock is saved at once and only on the first win, while index 1 is absent. The
            // flag makes the results list the unlocked modes.
            if (success && !GameSettings.UnlockIndexes.Contains(1))
            {
                GameSettings.UnlockIndexes.Add(1);
                unlockedGameModes_ = true;
                GameSettings.Save();
            }

            mode_ = Mode.SaveScores;
            // Start in hiscore entering mode if any player set a hiscore
            for( int i = 0; i < players.Count; ++i )
            {
                if (players[i].ScoreCounter.IsHiscore)
                {
                    // The placeholder marks a hero whose name is still to be asked, and
                    // UpdateNameEntering and EnteredName both look for exactly this string.
                    players[i].ScoreCounter.PlayerName = "###";
                    mode_ = Mode.InitialPause;
                    initialPauseTime_ = TimeSpan.FromSeconds(2);
                }
            }

        }

        public override void LoadContent()
        {
            base.LoadContent();

            captionFont_ = ContentManager.Load<SpriteFont>("Fonts/nightshade28");
            font_ = ContentManager.Load<SpriteFont>("Fonts/nightshade22");

            
        }

        public override void Update( GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            switch (mode_)
            { 
                case Mode.InitialPause:
                    // Update handles only the current mode, so each transition takes effect on the
                    // following frame.
                    initialPauseTime_ -= gameTime.ElapsedGameTime;
                    if (initialPauseTime_ < TimeSpan.Zero)
                    {
                        mode_ = Mode.NamingHeroes;
                    }
                    break;
                case Mode.NamingHeroes:
                    UpdateNameEntering(gameTime);
                    // If UpdateNameEntering opened an input box, it has already switched to
                    // WaitingForInput. This branch moves to saving only when no hero is left
                    // unnamed.
                    if (!unnamedPlayers_)
                    {
                        mode_ = Mode.SaveScores;
                    }
                    break;
                case Mode.WaitingForInput:
                    break;
                case Mode.SaveScores:
                    // don't save scores if demo is over
                    if (!GameState.IsTrialMode)
                    {
                        for (int i = 0; i < players_.Count; ++i)
                        {
                            // Both this step and the write are skipped in trial mode, but results
                            // are still shown.
                            players_[i].ScoreCounter.Done();
                        }

                        try
                        {
                            // Any exception from the write is swallowed, and the screen moves on
                            // to results either way.
                            Savegame.SaveData<HiscoresSet>(HiscoresSet, "hiscores.dat");
                        }
                        catch
                        {
                            /* forget saving if it doesn't work! */
                        }
                    }
                    mode_ = Mode.ShowingResults;
                    break;
                case Mode.ShowingResults:
                    UpdateResultDisplay(gameTime);
                    break;
                default:
                    break;
            }
        }

        private void UpdateNameEntering( GameTime gameTime )
        {
            unnamedPlayers_ = false;
            for( int i = 0; i < players_.Count; ++i )
            {
                // Only the first unnamed hiscore hero is handled per pass. The break and the
                // switch to WaitingForInput keep further boxes from opening until EnteredName
                // reports back.
                if( players_[i].ScoreCounter.IsHiscore && players_[i].ScoreCounter.PlayerName == "###" )
                {
                    unnamedPlayers_ = true;
                    string title = "Enter your name, " + players_[i].Class + ":";
                    InputBoxScreen screen = new InputBoxScreen(title);
                    // The handler returns the screen to NamingHeroes, so the next Update opens a
                    // box for the next unnamed hero, if there is one.
                    screen.Finished += new EventHandler<InputBoxEventArgs>(EnteredName);
                    ScreenManager.AddScreen(screen);
                    mode_ = Mode.WaitingForInput;
                    break;
                }
            }
        }

        public void EnteredName(System.Object sender, InputBoxEventArgs e)
        {
            for( int i = 0; i < players_.Count; ++i )
            {
                // The text goes to the same first unnamed hero that UpdateNameEntering asked for,
                // because both scan the list in the same order for the placeholder.
                if( players_[i].ScoreCounter.IsHiscore && players_[i].ScoreCounter.PlayerName == "###" ) 
                {
                    players_[i].ScoreCounter.PlayerName = e.Text;
                    break;
                }
            }

            mode_ = Mode.NamingHeroes;
        }

        /// <summary>
        /// Quitting is allowed only once the two-second countdown has reached zero, so a press made
        /// just as results appear does not leave the screen.
        /// </summary>
        private void UpdateResultDisplay(GameTime gameTime)
        {
            if (reactToInputCountDown_ > TimeSpan.Zero)
            {
                reactToInputCountDown_ -= gameTime.ElapsedGameTime;
                if (reactToInputCountDown_ <= TimeSpan.Zero)
                {
                    canQuitScreen_ = true;
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            if (canQuitScreen_)
            {
                // A new A press on the controlling player's pad, a new Enter press or a new left
                // click each return to the menu.
                if (input.IsNewButtonPress(Buttons.A, ControllingPlayer) ||
                    input.IsNewKeyPress(Keys.Enter) ||
                    input.IsNewLeftMouseButtonPress())
                {
                    QuitToMainMenu();
                }
            }
        }

        private void QuitToMainMenu()
        {
            // Loads a background screen and the main menu through the loading screen.
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new GameScreen[] { new BackgroundScreen(), new MainMenuScreen() });
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            int top = 180;
            // The caption is drawn in every mode, centred at x 640 and y 180 under the resolution
            // transform, while results appear only in ShowingResults.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Resolution.GetTransformationMatrix());

            if (success_)
            {
                TextDrawing.DrawCenteredText(spriteBatch, captionFont_, "WELL DONE", new Vector2(640, top), Color.White, Color.Black, false);
            }
            else
            {
                TextDrawing.DrawCenteredText(spriteBatch, captionFont_, "GAME OVER", new Vector2(640, top), Color.White, Color.Black, false);
            }

            if (mode_ == Mode.ShowingResults)
            {
                DrawGameResults(spriteBatch, top + 20);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Lines move down from the given top, which Draw passes as 200. One hiscore hero outside
        /// trial mode prints at 235, and the prompt comes 100 lower at 335. The method returns the
        /// y of the last line.
        /// </summary>
        private int DrawGameResults(SpriteBatch spriteBatch, int top)
        {
            string text;
            foreach (Hero h in players_)
            {
                if (h.ScoreCounter.IsHiscore)
                {
                    top += 35;
                    text = h.ScoreCounter.PlayerName + " made it into the Hiscores";
                    text = TextDrawing.RemoveIncompatibleChars(font_, text, true);
                    TextDrawing.DrawCenteredText(spriteBatch, font_, text, new Vector2(640, top), Color.White, Color.Black, false);

                    // Trial mode skipped saving in SaveScores, so the hero gets an extra note.
                    if (GameState.IsTrialMode)
                    {
                        top += 35;
                        TextDrawing.DrawCenteredText(spriteBatch, font_, "(Hiscores not saved in Trial)", new Vector2(640, top), Color.White, Color.Black, false);
                    }
                }
            }

            if (unlockedGameModes_)
            {
                top += 55;
                TextDrawing.DrawCenteredText(spriteBatch, font_, "--- Unlocked Power Up Heaven ---", new Vector2(640, top), Color.White, Color.Black, false);
                
                top += 55;
                TextDrawing.DrawCenteredText(spriteBatch, font_, "--- Unlocked Overlord Challenge ---", new Vector2(640, top), Color.White, Color.Black, false);
            }

            top += 100;
            // The prompt appears only after the countdown ends, when input is accepted.
            if (canQuitScreen_)
            {
                TextDrawing.DrawCenteredText(spriteBatch, font_, "PRESS A TO RETURN TO MAIN MENU", new Vector2(640, top), Color.White, Color.Black, false);
            }

            return top;
        }
    }
}
