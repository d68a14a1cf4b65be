/*
 * Drives the game's score counter, hiscore set, save routines, game mode loader and mode menu,
 * hero revival and power-up rules, then asserts their outcomes. Most of these are static state
 * shared across tests: the playfield, the shared save device, PlayerState.Players,
 * GameState.IsTrialMode and wave pattern files in the local save folder. Tests that touch these
 * set them up first and put back the player slots and files afterwards. Save-file tests build
 * paths with SavePath, which must mirror the save device's folder layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using AlroZa.Creatures;
using AlroZa.Loader;
using AlroZa.Misc;
using AlroZa.Screens.Menus;
using MiroDor.Storage;
using TorteNor;
using TorteNor.WaveControl;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// The game's own rules (004_AlroZa): scores and hiscores, saving, game modes, heroes' deaths
    /// and revivals, power-ups.
    /// </summary>
    [Collection("Playfield")]
    public class AlroZaTests
    {
        #region Fixture

        /// <summary>
        /// Builds a Gunner hero from creature 1000, links it both ways with a Player in the given
        /// slot, and registers it in PlayerState.Players and the creature manager, so the revive
        /// logic sees it. The playfield must be set up first, and the caller must clear the slot
        /// afterwards.
        /// </summary>
        private static Hero NewHero(int slot)
        {
            Hero hero = CreatureLoader.GetCreatureAsPlayer(1000);
            hero.Class = CharacterClass.Gunner;
            hero.ScoreCounter = new ScoreCounter("P" + slot, "Gunner");
            Player player = new Player { XboxPlayerIndex = (PlayerIndex)slot, ControllingHero = hero };
            hero.Player = player;
            PlayerState.Players[slot] = player;
            Playfield.CreatureManager.AddHero(hero);
            return hero;
        }

        private static void KillHero(Hero hero)
        {
            // Far more than any life, as a hero hit again within 0.2 s takes only 40 %.
            hero.TakeDamage(null, 1000000, Vector2.Zero);
            // The update processes the hit; the callers assert the hero is Dead right after this
            // call.
            hero.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
        }

        #endregion

        [Fact]
        public void ScoreMakesTheHiscoreListWhichStaysSortedAndBounded()
        {
            // Score trace: a kill worth 500 experience plus 1000 points gives 1500, and two
            // NextWave calls record wave 2.
            HiscoresSet set = new HiscoresSet();
            set.Initialize();
            ScoreCounter counter = new ScoreCounter("Tag", "Rogue");
            counter.Hiscores = set.GetHiscoreList("Classic Mode Co-op");
            counter.AddKill(new CreatureBase { Attributes = new Attributes { Experience = 500 } });
            counter.AddScore(1000);
            counter.NextWave();
            counter.NextWave();
            Assert.Equal(1500, counter.TotalScore);
            Assert.True(counter.IsHiscore);

            counter.PlayerName = "Zed";
            // Done inserts the named entry into the co-op list only.
            counter.Done();

            HiscoreEntry[] entries = set.GetHiscoreList("Classic Mode Co-op").Entries;
            // The list stays at 10 entries sorted by score, descending. The new 1500 entry sits
            // last and no 1000 entry remains, so the insert pushed the lowest entry out.
            Assert.Equal(10, entries.Length);
            Assert.Equal(entries.Select(e => e.Score).OrderByDescending(s => s), entries.Select(e => e.Score));
            Assert.Equal(("Zed", "Rogue", 1500, 2), (entries[9].PlayerName, entries[9].ClassName, entries[9].Score, entries[9].Wave));
            Assert.DoesNotContain(entries, e => e.Score == 1000);
            // GameOver still reports the entry after Done, though it took the last place.
            Assert.True(counter.IsHiscore);
            Assert.DoesNotContain(set.GetHiscoreList("Classic Mode").Entries, e => e.PlayerName == "Zed");

            // A revive costs Constants.ReviveScorePenalty.
            counter.HeroRevived();
            Assert.Equal(1500 - Constants.ReviveScorePenalty, counter.TotalScore);
        }

        [Fact]
        public void ModeWithoutHiscoreListNeverMakesIt()
        {
            HiscoresSet set = new HiscoresSet();
            set.Initialize();
            ScoreCounter counter = new ScoreCounter("Tag", "Mage");
            // This mode has no hiscore list, so GetHiscoreList gives null. IsHiscore then stays
            // false even with a million points and after Done.
            counter.Hiscores = set.GetHiscoreList("Power Up Heaven");
            counter.AddScore(1000000);

            Assert.Null(counter.Hiscores);
            Assert.False(counter.IsHiscore);
            counter.Done();
            Assert.False(counter.IsHiscore);
        }

        [Fact]
        public void SavegameKeepsHiscores()
        {
            StorageDeviceHandling.SharedSaveDevice = new EasyStorage.SharedSaveDevice();
            // A fresh file name per run keeps this test from reading or deleting another run's
            // save.
            string file = "test-" + Guid.NewGuid().ToString("N") + ".dat";
            HiscoresSet set = new HiscoresSet();
            set.Initialize();
            // 9500 ranks second in the list, which is why Entries[1] is checked after loading.
            set.GetHiscoreList("Survival Mode").InsertScore("Zed", "Priestess", 9500, 12);
            try
            {
                Savegame.SaveData<HiscoresSet>(set, file);
                HiscoresSet loaded = Savegame.LoadData<HiscoresSet>(file);

                HiscoreEntry entry = loaded.GetHiscoreList("Survival Mode").Entries[1];
                Assert.Equal(4, loaded.Lists.Count);
                Assert.Equal(("Zed", "Priestess", 9500, 12), (entry.PlayerName, entry.ClassName, entry.Score, entry.Wave));
            }
            finally
            {
                // Cleans up the real file the save device wrote, even when an assertion fails.
                File.Delete(SavePath(file));
            }
        }

        [Fact]
        public void FourGameModesWithTheirLocks()
        {
            GameFixture.SetupPlayfield();
            StorageDeviceHandling.SharedSaveDevice = new EasyStorage.SharedSaveDevice();
            // The modes read their wave patterns from the save device first (the wave editor's files);
            // Survival has none saved here and takes the content pattern.
            var saved = new Dictionary<char, byte[]>();
            // A and D get a saved one-wave pattern whose Id is the token, so the test can see
            // which source the loader chose. Any saved B file is removed so Survival falls back to
            // the content pattern. The previous bytes are kept in saved; null means no file
            // existed.
            foreach (char token in "ABD")
            {
                string path = SavePath("WavePattern" + token + ".xml");
                saved[token] = File.Exists(path) ? File.ReadAllBytes(path) : null;
                if (token == 'B')
                {
                    if (saved[token] != null) File.Delete(path);
                    continue;
                }
                WavePattern pattern = new WavePattern();
                pattern.Waves.Add(new Wave { Id = token });
                Savegame.SaveWavePattern(pattern, token.ToString());
            }
            ContentManager content;
            try
            {
                GameModeLoader.GameServices = new GameServiceContainer();
                content = new ContentManager(GameModeLoader.GameServices, "Content");
                GameModeLoader.GameServices.AddService(typeof(ContentManager), content);
                GameModeLoader.Initialize();
            }
            finally
            {
                foreach (var pair in saved)
                {
                    string path = SavePath("WavePattern" + pair.Key + ".xml");
                    // Restores each file to how it was: deleted if it did not exist before,
                    // rewritten otherwise.
                    if (pair.Value == null) File.Delete(path); else File.WriteAllBytes(path, pair.Value);
                }
            }

            Assert.Equal(new[] { "Classic Mode", "Survival Mode", "Power Up Heaven", "Overlord Challenge" }, GameModeLoader.GetGameModes());
            // The saved D wave's Id is the character 'D' stored as a number, 68, which shows the
            // saved pattern won over content.
            Assert.Equal((int)'D', GameModeLoader.GetGameModeByName("Overlord Challenge").WavePattern.Waves[0].Id);
            // ContentManager returns its cached instance for an asset name it has already loaded.
            // Same therefore proves the mode holds the content pattern itself.
            Assert.Same(content.Load<WavePattern>("Data/WavePatternB"), GameModeLoader.GetGameModeByName("Survival Mode").WavePattern);
            Assert.Equal(25, GameModeLoader.GetGameModeByName("Overlord Challenge").InitialPowerUps.Count);

            // Trial and nothing unlocked: Survival needs the full version, the last two the unlock.
            bool trial = GameState.IsTrialMode;
            // In trial with no unlocks, Survival is marked as not in trial and the last two modes
            // as locked, with an unlock hint as the description.
            GameState.IsTrialMode = true;
            GameModeSelectionMenu.GameSettings = new GameSettings();
            Assert.Equal(new[] { "Classic Mode", "Survival Mode (Not in Trial)", "Power Up Heaven (Locked)", "Overlord Challenge (Locked)" },
                new ModeMenu().Entries.Select(e => e.Text));
            Assert.Equal("Beat the Classic Mode to unlock", new ModeMenu().Entries[3].Description);

            GameState.IsTrialMode = false;
            // Adding unlock index 1 with trial off leaves every mode entry with its bare name.
            GameModeSelectionMenu.GameSettings.UnlockIndexes.Add(1);
            Assert.Equal(GameModeLoader.GetGameModes(), new ModeMenu().Entries.Select(e => e.Text));
            GameState.IsTrialMode = trial;
        }

        [Fact]
        public void DeadHeroesAreRevivedOnlyWhileOneLives()
        {
            GameFixture.SetupPlayfield();
            Hero first = NewHero(0);
            Hero second = NewHero(1);
            try
            {
                // Only one of two heroes dies, so not all players are dead and a revive is
                // allowed.
                KillHero(first);
                Assert.Equal(CreatureState.Dead, first.State);
                Assert.False(PlayerState.AllPlayersDead);

                PlayerState.RevivePlayers();
                Assert.NotEqual(CreatureState.Dead, first.State);
                // The revived hero gets MaxLife times the revive percentage, a Shield power-up,
                // and a score starting from 0 minus the penalty.
                Assert.Equal((int)(first.Attributes.MaxLife * Constants.HeroReviveLifePercentage), (int)first.Attributes.Life);
                Assert.Contains(first.PowerUps, p => p.Name == "Shield");
                Assert.Equal(-Constants.ReviveScorePenalty, first.ScoreCounter.TotalScore);

                KillHero(first);
                KillHero(second);
                Assert.True(PlayerState.AllPlayersDead);
                // With both heroes dead, RevivePlayers leaves them dead.
                PlayerState.RevivePlayers();
                Assert.Equal(CreatureState.Dead, first.State);
                Assert.Equal(CreatureState.Dead, second.State);
            }
            finally
            {
                // Clears both slots so later tests in the collection don't see these players.
                PlayerState.Players[0] = PlayerState.Players[1] = null;
            }
        }

        [Fact]
        public void UpgradesStackToTheLastLevelThenScore()
        {
            GameFixture.SetupPlayfield();
            Hero hero = CreatureLoader.GetCreatureAsPlayer(1001);
            hero.Class = CharacterClass.Rogue;
            hero.ScoreCounter = new ScoreCounter("Tag", "Rogue");
            // Signature 3 is the stacking upgrade used here; each take adds one more level entry.
            PowerUp speed = PowerUpLoader.GetSignature(3);

            for (int level = 1; level <= 5; level++)
            {
                Assert.True(hero.TakePowerUp(speed, false));
            }
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, hero.PowerUps.Select(p => (int)p.Level));
            Assert.Equal(0, hero.ScoreCounter.TotalScore);

            // Maxed: no sixth level, 750 points instead.
            Assert.True(hero.TakePowerUp(speed, false));
            Assert.Equal(5, hero.PowerUps.Count);
            Assert.Equal(750, hero.ScoreCounter.TotalScore);
        }

        [Fact]
        public void WeaponTakesOnlyAddingPowerUpsAndSecondariesNone()
        {
            // Trace: damage 10 + 8 = 18, level 1, projectiles 1 + 1 = 2, and piercing set from the
            // power-up to true.
            Weapon weapon = new Weapon { DamageSphere = new DamageSphere { Damage = 10 }, Directions = 1, ProjectileCount = 1 };
            PowerUp damage = new PowerUp { Modifier = Modifier.Add, WeaponDamage = 8, WeaponProjectiles = 1, WeaponPiercing = true };

            weapon.InvokePowerUp(damage);
            Assert.Equal((18, 1, 2, true), ((int)weapon.DamageSphere.Damage, (int)weapon.DamageLevel, (int)weapon.ProjectileCount, weapon.ProjectilePiercing));

            // Any other modifier only sets piercing.
            weapon.InvokePowerUp(new PowerUp { Modifier = Modifier.Multiply, WeaponDamage = 8 });
            Assert.Equal((18, 1, false), ((int)weapon.DamageSphere.Damage, (int)weapon.DamageLevel, weapon.ProjectilePiercing));

            weapon.IsSecondaryWeapon = true;
            // A secondary weapon ignores even an Add power-up, so damage stays 18.
            weapon.InvokePowerUp(damage);
            Assert.Equal(18, (int)weapon.DamageSphere.Damage);
        }

        #region Helpers

        /// <summary>
        /// Mirrors the save device's layout: local application data, then SavedGames, then the
        /// game's container name, then the file.
        /// </summary>
        private static string SavePath(string file)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SavedGames", "Zenvibex-UL", file);
        }

        /// <summary>
        /// Exposes the entries GameModeSelectionMenu builds in its constructor.
        /// </summary>
        private class ModeMenu : GameModeSelectionMenu
        {
            /// <summary>
            /// Exposes the protected entries so the tests can read their text and descriptions.
            /// </summary>
            public IList<MenuEntry> Entries
            {
                get { return MenuEntries; }
            }
        }

        #endregion
    }
}
