/*
 * Builds a fixed catalogue of four game modes in a shared static list and answers queries against
 * it by name. Initialize must run after GameServices is assigned, because it fetches the
 * ContentManager from that container. Each mode with a wave pattern first tries the savegame copy
 * and falls back to the bundled content asset if that call throws. GetGameModeByName and
 * GetGameModes then read the list in insertion order: Classic, Survival, Power Up Heaven, Overlord
 * Challenge.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using AlroZa.ScreenComponents;
using System.Collections.Generic;
using TorteNor;
using TorteNor.WaveControl;
using AlroZa.Misc;
using AlroZa.Generators;

namespace AlroZa
{
    /// <summary>
    /// This class contains all available game modes.
    /// </summary>
    static class GameModeLoader
    {
        #region Static properties and fields

        /// <summary>
        /// Empty until Initialize runs, so before that GetGameModes returns an empty list and every
        /// name lookup throws.
        /// </summary>
        private static List<GameModeSettings> gameModes_ = new List<GameModeSettings>();
        /// <summary>
        /// Must be set before Initialize, since Initialize calls GetService on it with no null
        /// check.
        /// </summary>
        public static GameServiceContainer GameServices;

        #endregion // Static properties and fields

        /// <summary>
        /// Loads all game mode settings
        /// </summary>
        public static void Initialize()
        {
            // Clearing first means a second Initialize call rebuilds the four entries instead of
            // appending copies that GetGameModes would list twice.
            gameModes_.Clear();

            // The as cast yields null if no ContentManager is registered; content is used only in
            // the catch branches, so a null here matters only when a savegame load fails.
            var content = GameServices.GetService(
                typeof(ContentManager)) as ContentManager;

            GameModeSettings ClassicMode = new GameModeSettings();
            ClassicMode.Name = "Classic Mode";
            ClassicMode.PowerUpGenerators.Add(new WarmUpPowerUpGenerator());
            ClassicMode.ParticleGenerators.AddGenerator(
                new FogGenerator(), 100);
            ClassicMode.ParticleGenerators.AddGenerator(
                new BorderFogGenerator(), 100);
            WavePattern ClassicWavePattern = null;
            // Any exception from the savegame load, not just a missing pattern, selects the
            // bundled asset. If that fallback load also throws, the exception escapes Initialize,
            // and only the modes added before it stay in the list.
            try
            {
                ClassicWavePattern = Savegame.LoadWavePattern('A');
            }
            catch (Exception)
            {
                ClassicWavePattern = content.Load<WavePattern>(
                    @"Data/WavePatternA");
            }
            ClassicMode.WavePattern = ClassicWavePattern;
            ClassicMode.WaveControl = WaveControlType.WaveControl;
            ClassicMode.PlayfieldScenario = 
                ScreenComponents.PlayfieldDrawing.Scenario.Swamp;
            ClassicMode.Description = "Hordes of undead, mighty power ups, "
                + "and challenging boss fights";
            gameModes_.Add(ClassicMode);

            GameModeSettings SurvivalMode = new GameModeSettings();
            SurvivalMode.Name = "Survival Mode";
            SurvivalMode.PowerUpGenerators.Add(
                new SurvivalPowerUpGenerator());
            SurvivalMode.ParticleGenerators.AddGenerator(
                new FogGenerator(), 100);
            SurvivalMode.ParticleGenerators.AddGenerator(
                new BorderFogGenerator(), 100);
            SurvivalMode.PlayfieldScenario = 
                ScreenComponents.PlayfieldDrawing.Scenario.Glade;
            // Only Survival sets this flag; the other modes keep the GameModeSettings default.
            SurvivalMode.FullVersionRequired = true;
            WavePattern SurvivalWavePattern = null;
            try
            {
                SurvivalWavePattern = Savegame.LoadWavePattern('B');
            }
            catch (Exception)
            {
                SurvivalWavePattern = content.Load<WavePattern>(
                    @"Data/WavePatternB");
            }
            SurvivalMode.WavePattern = SurvivalWavePattern;
            SurvivalMode.WaveControl = WaveControlType.SurvivalControl;
            // Duplicates are kept as given: ids 1, 3 and 4 appear twice, and 2 and 5 once each.
            SurvivalMode.InitialPowerUps = 
                new List<int>() { 1, 1, 3, 3, 4, 4, 2, 5 };
            SurvivalMode.Description = "Neverending supply of increasingly "
                + "strong undead";
            gameModes_.Add(SurvivalMode);

            // Power Up Heaven sets no WavePattern, WaveControl or PlayfieldScenario, so it keeps
            // whatever GameModeSettings supplies by default.
            GameModeSettings PowerUpHeaven = new GameModeSettings();
            PowerUpHeaven.Name = "Power Up Heaven";
            // Four RandomPowerUpGenerators are stacked, each with its own float argument and id
            // list; the lists overlap, for example 30 and 31 appear in three of them.
            PowerUpHeaven.PowerUpGenerators.Add(
                new RandomPowerUpGenerator(0.15f, new List<int>{10}));
            PowerUpHeaven.PowerUpGenerators.Add(
                new RandomPowerUpGenerator(1.0f, new List<int>() { 
                    1, 2, 3, 4, 5, 10, 11, 12, 13, 20, 21, 22, 30, 31}));
            PowerUpHeaven.PowerUpGenerators.Add(
                new RandomPowerUpGenerator(0.10f, new List<int>() { 
                    1, 2, 3, 4, 5, 10, 11, 12, 13, 14, 15, 16, 17, 20, 21, 
                    22, 30, 31 }));
            PowerUpHeaven.PowerUpGenerators.Add(
                new RandomPowerUpGenerator(1.0f, new List<int>() { 30, 31 }));
            PowerUpHeaven.ParticleGenerators.AddGenerator(
                new FogGenerator(), 100);
            PowerUpHeaven.ParticleGenerators.AddGenerator(
                new BorderFogGenerator(), 100);
            // Both locked modes share unlock index 1 and the same unlock text.
            PowerUpHeaven.UnlockIndex = 1;
            PowerUpHeaven.UnlockText = "Beat the Classic Mode to unlock";
            PowerUpHeaven.Description = "Collect as many power ups "
                + "as you want to!";
            gameModes_.Add(PowerUpHeaven);

            // Overlord Challenge adds no power-up generators, unlike the other three modes.
            GameModeSettings OverlordChallenge = new GameModeSettings();
            OverlordChallenge.Name = "Overlord Challenge";
            OverlordChallenge.ParticleGenerators.AddGenerator(
                new FogGenerator(), 100);
            OverlordChallenge.ParticleGenerators.AddGenerator(
                new BorderFogGenerator(), 100);
            OverlordChallenge.PlayfieldScenario =
                ScreenComponents.PlayfieldDrawing.Scenario.Glade;
            WavePattern OverlordWavePattern = null;
            try
            {
                OverlordWavePattern = Savegame.LoadWavePattern('D');
            }
            catch (Exception)
            {
                OverlordWavePattern = content.Load<WavePattern>(
                    @"Data/WavePatternD");
            }
            OverlordChallenge.WavePattern = OverlordWavePattern;
            OverlordChallenge.WaveControl = WaveControlType.WaveControl;
            // Twenty-five entries, five each of ids 1 through 5, in that order.
            OverlordChallenge.InitialPowerUps =
                new List<int>() { 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3, 3, 3,
                    3, 3, 4, 4, 4, 4, 4, 5, 5, 5, 5, 5 };
            OverlordChallenge.UnlockIndex = 1;
            OverlordChallenge.UnlockText = "Beat the Classic Mode to unlock";
            OverlordChallenge.Description = "Fight the Undead Overlord "
                + "with maximum upgrades, but without any power ups";
            gameModes_.Add(OverlordChallenge);
        }

        /// <summary>
        /// Get a specific game mode by its name
        /// </summary>
        /// <param name="name">The name of the requested game mode</param>
        /// <returns>The game mode settings object associated with the 
        /// specific name</returns>
        public static GameModeSettings GetGameModeByName(string name)
        {
            // Linear scan using ordinal, case-sensitive string equality; the first match wins, so
            // a later mode with a duplicate name would never be returned.
            foreach (GameModeSettings gms in gameModes_)
            {
                if (gms.Name == name)
                    return gms;
            }
            // An unknown name raises a plain Exception rather than returning null, so callers must
            // pass an exact name, such as one taken from GetGameModes.
            throw new Exception("GameMode not found.");
        }

        /// <summary>
        /// Get a list of the names of all available game modes
        /// for visual presentation
        /// </summary>
        /// <returns>A list of strings</returns>
        public static List<string> GetGameModes()
        {
            // A new list is built on each call, so callers can change it without touching
            // gameModes_.
            List<string> listGameModes = new List<string>();

            foreach (GameModeSettings gms in gameModes_)
            {
                listGameModes.Add(gms.Name);
            }

            return listGameModes;
        }
    }
}
