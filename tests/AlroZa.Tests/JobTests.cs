/*
 * Plays parts of a match against the static playfield and GameOver state. A one-subwave wave is
 * handed to the creature manager and advanced by update calls until its creatures spawn and die.
 * The survival control is stepped past a finished wave, and a won match is played through the
 * game-over screen, whose saved hiscore and settings files are read back. Tests that spawn
 * creatures call SetupPlayfield first, and the shared collection keeps them from running in
 * parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using AlroZa.Creatures;
using AlroZa.Creatures.Spawner;
using AlroZa.Loader;
using AlroZa.Misc;
using AlroZa.ScreenComponents;
using AlroZa.Screens;
using MiroDor.Storage;
using ScreenManagement.Services;
using TorteNor;
using TorteNor.WaveControl;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// Playing a match to its end (issue 9, jobs J8 and J13): a wave clears once its creatures are
    /// killed, and a won match unlocks the modes and saves the named hiscore.
    /// </summary>
    [Collection("Playfield")]
    public class JobTests
    {
        #region Fixture

        /// <summary>
        /// Exposes the wave control's own clear rule.
        /// </summary>
        private class Waves : WaveControlBase
        {
            /// <summary>
            /// Reads the base class's protected rule against the WaveController set in the object
            /// initializer, so the assertions judge a wave by the same check the control itself
            /// uses.
            /// </summary>
            public bool Cleared { get { return IsCurrentWaveCleared(); } }
        }

        /// <summary>
        /// Lets a test end the running wave.
        /// </summary>
        private class Survival : SurvivalControl
        {
            /// <summary>
            /// Sets the protected mode_ field directly, so Update starts from a finished wave
            /// without a wave having been played.
            /// </summary>
            public void FinishWave()
            {
                mode_ = Mode.WaveFinished;
            }
        }

        /// <summary>
        /// Total time stays zero and the argument becomes the elapsed time, so each call models one
        /// frame of the given length.
        /// </summary>
        private static GameTime Step(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// A one-player wave of one subwave of creature 1, handed to the creature manager.
        /// </summary>
        private static SingleWaveController StartWave(int timePoint, int amount)
        {
            Wave wave = new Wave { Id = 1, MinimalDuration = 40 };
            // Repetitions 0 and Amount 2 mean that once the time point has passed, exactly two
            // zombies are expected, as the first test asserts.
            wave.SubWaves.Add(new SubWave { Id = 0, TimePoint = timePoint, Amount = amount, Repetitions = 0, Interval = 5, CreatureId = 1, CreatureLevel = 1 });
            SingleWaveController spawner = new SingleWaveController();
            spawner.SetNumberOfPlayers(1);
            spawner.Initialize(wave);
            // Registering the spawner makes the creature manager's Update drive it; it is returned
            // so a test can read FinishedSpawning.
            Playfield.CreatureManager.AddSpawner(spawner);
            return spawner;
        }

        #endregion

        [Fact]
        public void AWaveClearsOnlyWhenItsSpawnedZombiesAreKilled()
        {
            GameFixture.SetupPlayfield();
            SingleWaveController spawner = StartWave(1, 2);
            Waves control = new Waves { WaveController = spawner };

            // Nothing spawned yet: an empty field does not clear the wave.
            Playfield.CreatureManager.Update(Step(0.5));
            Assert.False(control.Cleared);

            // Added to the earlier 0.5 s, this step brings the time to 1.5 s, past time point 1,
            // so both creatures of amount 2 are on the field and spawning is finished.
            Playfield.CreatureManager.Update(Step(1));
            List<CreatureBase> zombies = Playfield.CreatureManager.TeamMembers[Team.Zombies];
            Assert.True(spawner.FinishedSpawning);
            Assert.Equal(2, zombies.Count);
            Assert.False(control.Cleared);

            // ToArray takes a copy, so the loop does not walk the live team list while the
            // creatures are killed.
            foreach (CreatureBase zombie in zombies.ToArray())
            {
                zombie.Kill();
            }
            // Cleared is only checked after this update, which follows the kills.
            Playfield.CreatureManager.Update(Step(1));
            Assert.True(control.Cleared);
        }

        [Fact]
        public async Task AWaveStillSpawnsOnACrowdedField()
        {
            GameFixture.SetupPlayfield();
            Creature giant = Playfield.CreatureManager.CreateCreature(1, Team.Zombies, 1, 1, 1, new Vector2(1000, 700));
            // The box reaches 1000 past every edge of the playfield, so any spawn position
            // overlaps the giant.
            giant.BoundingBox = new Rectangle(-1000, -1000, Playfield.Width + 2000, Playfield.Height + 2000);
            StartWave(0, 1);

            // Update runs on a worker task with a ten-second limit. If spawning never finds room,
            // WaitAsync throws a TimeoutException and the test fails instead of hanging.
            await Task.Run(() => Playfield.CreatureManager.Update(Step(0.5))).WaitAsync(TimeSpan.FromSeconds(10));
            // Two is the giant plus the single creature spawned at time point 0.
            Assert.Equal(2, Playfield.CreatureManager.TeamMembers[Team.Zombies].Count);
        }

        [Fact]
        public void SurvivalPausesBeforeEveryWave()
        {
            Survival control = new Survival();
            control.FinishWave();
            // Two short frames and one full second after WaveFinished leave the control in
            // Pausing.
            control.Update(Step(0.016));
            control.Update(Step(0.016));
            control.Update(Step(1));
            Assert.Equal(WaveControlBase.Mode.Pausing, control.CurrentMode);

            // The field's edge lies outside the heroes' zone but on the playfield.
            bool inPlayerZone, onPlayfield;
            Playfield.CheckPosition(new Vector2(30, 700), out inPlayerZone, out onPlayfield);
            Assert.False(inPlayerZone);
            Assert.True(onPlayfield);
        }

        [Fact]
        public void AWonMatchUnlocksTheModesAndSavesTheNamedHiscore()
        {
            GameFixture.SetupPlayfield();
            // Savegame writes through this shared device. That is why the real save folder below
            // is the one whose files are kept and put back.
            StorageDeviceHandling.SharedSaveDevice = new EasyStorage.SharedSaveDevice();
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "SavedGames", "Zenvibex-UL");
            string[] files = { Path.Combine(folder, "hiscores.dat"), Path.Combine(folder, "settings.xml") };
            // Holds each file's bytes, or null where no file exists, so that the finally block can
            // restore the file or delete it.
            byte[][] kept = Array.ConvertAll(files, f => File.Exists(f) ? File.ReadAllBytes(f) : null);

            Hero hero = CreatureLoader.GetCreatureAsPlayer(1000);
            hero.Class = CharacterClass.Gunner;
            hero.ScoreCounter = new ScoreCounter("Tag", "Gunner");
            GameOver.HiscoresSet = new HiscoresSet();
            GameOver.HiscoresSet.Initialize();
            hero.ScoreCounter.Hiscores = GameOver.HiscoresSet.GetHiscoreList("Classic Mode");
            hero.ScoreCounter.AddScore(9500);
            GameOver.GameSettings = new GameSettings();
            GameOver.Sound = DispatchProxy.Create<ISoundMaster, GameFixture.Silent>();
            // Trial mode is cleared for the match and restored in the finally block, whatever the
            // assertions do.
            bool trial = GameState.IsTrialMode;
            GameState.IsTrialMode = false;
            try
            {
                // The true argument marks the match as won. Unlocking and the placeholder name
                // both happen in the constructor, before any update.
                GameOver screen = new GameOver(new List<Hero> { hero }, true);
                Assert.Contains(1, GameOver.GameSettings.UnlockIndexes);
                Assert.Equal("###", hero.ScoreCounter.PlayerName);

                // The name typed into the input box, then naming ends and the scores are saved.
                screen.EnteredName(null, new InputBoxEventArgs("Pia"));
                // The two updates after EnteredName end naming and save, so the checks below read
                // the files from disk rather than the objects in memory.
                screen.Update(Step(0.016), false, false);
                screen.Update(Step(0.016), false, false);

                HiscoreEntry entry = Savegame.LoadData<HiscoresSet>("hiscores.dat").GetHiscoreList("Classic Mode").Entries[1];
                Assert.Equal(("Pia", "Gunner", 9500), (entry.PlayerName, entry.ClassName, entry.Score));
                Assert.Contains(1, Savegame.LoadData<GameSettings>("settings.xml").UnlockIndexes);

                // The results can be left once two seconds have passed, in whatever steps.
                for (int i = 0; i < 125; i++)
                {
                    screen.Update(Step(0.016), false, false);
                }
                // canQuitScreen_ is private, so it is read by reflection. Renaming the field
                // breaks this line.
                Assert.True((bool)typeof(GameOver).GetField("canQuitScreen_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen));
            }
            finally
            {
                GameState.IsTrialMode = trial;
                // Runs even when an assertion fails, so the player's own hiscores and settings
                // survive the test.
                for (int i = 0; i < files.Length; ++i)
                {
                    if (kept[i] != null)
                    {
                        File.WriteAllBytes(files[i], kept[i]);
                    }
                    else
                    {
                        File.Delete(files[i]);
                    }
                }
            }
        }
    }
}
