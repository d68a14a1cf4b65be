using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;

using AlroZa.Screens;
using AlroZa.Creatures;
using AlroZa.Screens.Menus;
using AlroZa.Misc;

using AlroZa.Loader;

namespace AlroZa
{
    /// <summary>
    /// Builds a hero and controller for each occupied player slot, then opens the gameplay screen.
    /// </summary>
    static class GameStarter
    {
        public static GameSettings GameSettings { get; set; }
        public static HiscoresSet HiscoresSet { get; set; }

        /// <summary>
        /// players and selectedClasses need at least four entries. A null player marks an empty
        /// slot.
        /// </summary>
        public static void StartGame(ScreenManager screenManager, PlayerIndex? controllingPlayer,
                                    string gameMode, Player[] players, CharacterClass[] selectedClasses)
        {
            // if any of the players is using the mouse, this will stick to true
            PlayerState.MouseInUse = false;

            // count the players
            int numberOfPlayers = 0;
            for (int i = 0; i < Constants.MaxPlayers; ++i)
                if (players[i] != null)
                    numberOfPlayers++;

            // after players chose who to play with and the class
            // we can start the game

            // determine if it is a Co-op game
            bool isCoop = numberOfPlayers > 1;

            // load the gamemode
            GameModeSettings gameModeSettings = GameModeLoader.GetGameModeByName(gameMode);


            // initialize character settings
            for (int p = 0; p < Constants.MaxPlayers; ++p)
            {
                // If the player exists
                if (players[p] != null)
                {
                    
                    Hero hero = null;

                    // tell all players xbox players to use standard controller, and all others
                    // to use keyboard
                    bool useKeyboard = players[p].IsUsingKeyboard;

                    if (useKeyboard)
                        PlayerState.MouseInUse = true;

                    // load character while sticking to the chosen class
                    switch (selectedClasses[p])
                    { 
                        case CharacterClass.Gunner:
                            // load character data
                            hero = CreatureLoader.GetCreatureAsPlayer(1000);
                            // set up controller
                            if (!useKeyboard)
                                hero.Controller = new Creatures.Controller.StandardGamepadController(hero);
                            else
                                hero.Controller = new Creatures.Controller.StandardMouseKeyboardController(hero);
                            break;
                        case CharacterClass.Rogue:
                            // load character data
                            hero = CreatureLoader.GetCreatureAsPlayer(1001);
                            if (!useKeyboard)
                                hero.Controller = new Creatures.Controller.StandardGamepadController(hero);
                            else
                                hero.Controller = new Creatures.Controller.StandardMouseKeyboardController(hero);
                            break;
                        case CharacterClass.Mage:
                            // load character data
                            hero = CreatureLoader.GetCreatureAsPlayer(1002);
                            if (!useKeyboard)
                                hero.Controller = new Creatures.Controller.MageControllerGamepad(hero);
                            else
                                hero.Controller = new Creatures.Controller.MageControllerMouseKeyboard(hero);
                            break;
                        case CharacterClass.Priestess:
                            // load character data
                            hero = CreatureLoader.GetCreatureAsPlayer(1003);
                            if (!useKeyboard)
                                hero.Controller = new Creatures.Controller.PriestessControllerGamepad(hero);
                            else
                                hero.Controller = new Creatures.Controller.PriestessControllerMouseKeyboard(hero);
                            break;
                    }

                    // set class to load class specific attacks
                    hero.Class = selectedClasses[p];

                    // give hero some control; set ingame player index
                    players[p].IngamePlayerIndex = p;

                    // set up score
                    hero.ScoreCounter = new ScoreCounter(players[p].GetGamerTag(), hero.Class.ToString());

                    if (!isCoop)
                    {
                        hero.ScoreCounter.Hiscores = HiscoresSet.GetHiscoreList(gameMode);
                    }
                    else
                    {
                        // if we are in coop, save scores with a coop tag
                        hero.ScoreCounter.Hiscores = HiscoresSet.GetHiscoreList(gameMode + " Co-op");
                    }
                    // now store hero in player
                    players[p].ControllingHero = hero;

                    hero.Player = players[p];

                    // give initial powerups
                    foreach (int s in gameModeSettings.InitialPowerUps)
                    {
                        // Initial power-ups are granted without a pickup sound.
                        hero.TakePowerUp(PowerUpLoader.GetSignature(s), false);
                    }

                }
                
            }

            // save number of players
            gameModeSettings.NumberOfPlayers = numberOfPlayers;

            // create the Gameplay Screen instance
            GameplayScreen gameplayScreen = new GameplayScreen(gameModeSettings, GameSettings.ShowIngameHelp);

            // give wave menu quick acces to gameplay screen
            WaveSelectMenu.GameplayScreen = gameplayScreen;

            // load starting page
            LoadingScreen.Load(screenManager, true, controllingPlayer, !GameState.AssetsLoaded, gameplayScreen);

            // set assets as loaded to avoid reloading
            GameState.AssetsLoaded = true;
        }
    }
}
