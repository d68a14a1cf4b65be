/*
 * Loads the game's data through its own static loaders and checks that the ids, names and links
 * between data files hold together. Each test first calls GameFixture.LoadGameData, then queries
 * CreatureLoader, WeaponLoader, AnimationLoader, PowerUpLoader and DamageSphereLoader, and
 * compares effect names against the particle assets on disk. The Playfield collection keeps xUnit
 * from running these tests in parallel with other classes in that collection. Both the particle
 * folder and the ContentManager root are relative paths, so the tests need the built Content
 * folder under the current working directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using TorteNor;
using TorteNor.WaveControl;
using AlroZa;
using AlroZa.Creatures;
using AlroZa.Creatures.Specials;
using AlroZa.Loader;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// Loads the shipped data files (004_AlroZa/Content/Data) through the game's own loaders, in the
    /// order AlroZaGame.Initialize uses, and checks the ids and names the code relies on.
    /// </summary>
    [Collection("Playfield")]
    public class GameDataTests
    {
        #region Fixture

        /// <summary>
        /// Particle systems are the file names in Graphics/Particles/AirSystems (AlroZaGame.LoadContent).
        /// </summary>
        private static string[] ParticleSystemNames()
        {
            // The path is relative to the working directory, and a missing folder makes
            // Directory.GetFiles throw. Only the file name is kept, so
            // Content/Graphics/Particles/AirSystems/fogSystem.xnb becomes fogSystem, which is the
            // form in which the data files name effects.
            return Directory.GetFiles("Content/Graphics/Particles/AirSystems").Select(Path.GetFileNameWithoutExtension).ToArray();
        }

        #endregion

        [Fact]
        public void HeroesGetTheirWeaponsAndSpecials()
        {
            GameFixture.LoadGameData();

            // GameStarter.cs: creature id and class per hero; the gunner's weapon is matched by name.
            var heroes = new[] { (1000, CharacterClass.Gunner, typeof(GunnerSpecial)),
                                 (1001, CharacterClass.Rogue, typeof(RogueSpecial)),
                                 (1002, CharacterClass.Mage, typeof(MageSpecial)),
                                 (1003, CharacterClass.Priestess, typeof(PriestessSpecial)) };
            // Each tuple pairs a hero id with the class to give it and the type its Special must
            // then have.
            foreach (var (id, heroClass, special) in heroes)
            {
                Hero hero = CreatureLoader.GetCreatureAsPlayer(id);
                hero.Class = heroClass;

                Assert.IsType(special, hero.Special);
                Assert.Equal(WeaponType.Ranged, hero.EquippedWeapon.Type);
                Assert.NotNull(hero.BattleGear);
                Animation specialAnimation = AnimationLoader.GetAnimationModel(hero.AnimationProfile.SpecialAnimation);
                // The class name goes into the failure message, so a failing run shows which
                // hero's special animation has a zero or negative duration.
                Assert.True(specialAnimation.Duration > 0, heroClass + " special never ends");
                Assert.True(hero.Attributes.MaxMana > 0);
            }
            // A fresh copy of hero 1000 is loaded with no class set; its weapon is still expected
            // to be the Spile Gun.
            Assert.Equal("Spile Gun", CreatureLoader.GetCreatureAsPlayer(1000).EquippedWeapon.Name);

            // BattleGear and GunnerSpecial weapons: fired with Shoot, so ranged with a projectile.
            foreach (int weaponId in new[] { 6, 7, 8, 9, 10 })
            {
                Weapon weapon = WeaponLoader.GetWeapon(weaponId);
                Assert.Equal(WeaponType.Ranged, weapon.Type);
                Assert.NotNull(weapon.BaseProjectile);
            }
            Assert.NotNull(DamageSphereLoader.GetDamageSphere(4));
            Assert.NotNull(DamageSphereLoader.GetDamageSphere(6));
            // Each effect of damage sphere 4 must match a particle file name; the folder is listed
            // again for every effect.
            Assert.All(DamageSphereLoader.GetDamageSphere(4).Effects, effect => Assert.Contains(effect, ParticleSystemNames()));
        }

        [Fact]
        public void EveryCreatureTakesItsController()
        {
            GameFixture.LoadGameData();

            // The folder is listed once here and reused for every creature below.
            string[] systems = ParticleSystemNames();

            // Cloning sets the default controller, whose constructor reads weapon, pattern and
            // special data (CreatureManager.CreateCreature does the same).
            foreach (Creature template in CreatureLoader.CreatureCollection)
            {
                Creature creature = new Creature();
                creature.CloneFrom(template);

                // The equality holds both ways: a creature has a controller exactly when its
                // template's default type is not None, and has none when it is None.
                Assert.Equal(template.DefaultControllerType != Creature.ControllerType.None, creature.Controller != null);
                Assert.Contains(template.AnimationProfile.SpriteSheet, new[] { "creatures", "creaturesXL", "sp_undead_overlord" });
                Assert.NotNull(AnimationLoader.GetAnimationModel(template.AnimationProfile.IdleAnimation));
                Assert.NotNull(AnimationLoader.GetAnimationModel(template.AnimationProfile.WalkingAnimation));
                // A null effect means the creature has none of that kind; any other name must be a
                // particle system file.
                foreach (string effect in new[] { template.EffectProfile.DieEffect, template.EffectProfile.HitEffect, template.EffectProfile.SpawnEffect })
                {
                    Assert.True(effect == null || systems.Contains(effect), effect);
                }
                // Each drop id must resolve to a power-up signature, so a creature cannot name a
                // drop that does not exist.
                foreach (int drop in template.Drops)
                {
                    Assert.NotNull(PowerUpLoader.GetSignature(drop));
                }
            }

            // Creatures the code creates by id, and one enemy for each controller the code offers.
            Assert.Equal(Creature.ControllerType.Decoy, CreatureLoader.GetCreature(1011).DefaultControllerType);
            Assert.NotNull(CreatureLoader.GetCreature(1012));
            Assert.Equal(Creature.ControllerType.Bat, CreatureLoader.GetCreature(15).DefaultControllerType);
            // Ids below 1000 count as enemies; the heroes above use 1000 to 1003.
            var enemyControllers = CreatureLoader.CreatureCollection.Where(c => c.Id < 1000).Select(c => c.DefaultControllerType).ToList();
            foreach (var controller in new[] { Creature.ControllerType.DirectMelee, Creature.ControllerType.PatternBased,
                                               Creature.ControllerType.Bomber, Creature.ControllerType.Bat,
                                               Creature.ControllerType.BatSpawner, Creature.ControllerType.Ogre,
                                               Creature.ControllerType.Overlord, Creature.ControllerType.SackGoblin })
            {
                // Each controller in the list must be used by at least one enemy, so every
                // controller is created and exercised through some creature.
                Assert.Contains(controller, enemyControllers);
            }
        }

        [Fact]
        public void PowerUpsResolveByIdAndName()
        {
            GameFixture.LoadGameData();

            // The list has gaps, so only these ids are required; ids such as 6 or 18 are not
            // checked.
            foreach (int id in new[] { 1, 2, 3, 4, 5, 10, 11, 12, 13, 14, 15, 16, 17, 20, 21, 22, 30, 31, 32 })
            {
                PowerUp signature = PowerUpLoader.GetSignature(id);
                Assert.NotNull(signature);
                Assert.NotNull(signature.Animation.SpriteName);
            }

            // Upgrades stack to level 5 for every class (Overlord Challenge grants five of each).
            var classWeapons = new[] { ("Gunner", "Spile Gun"), ("Rogue", "Crossbow"), ("Mage", "Fireball"), ("Priestess", "Holy Bolt") };
            foreach (int id in new[] { 1, 2, 3, 4, 5 })
            {
                string name = PowerUpLoader.GetSignature(id).Name;
                // Five power-up names across four class and weapon pairs give twenty level-5
                // lookups, and each must find a power-up.
                foreach (var (className, weaponName) in classWeapons)
                {
                    Assert.NotNull(PowerUpLoader.GetPowerUpByName(name, 5, className, weaponName));
                }
            }

            // Level stats come from child elements; the reader skips one node after each start tag.
            Assert.True(PowerUpLoader.GetPowerUpByName("Damage", 1, "Gunner", "Spile Gun").WeaponDamage > 0);
            Assert.Equal(1000, PowerUpLoader.GetPowerUpByName("Gold Points", 1, "Rogue", "Crossbow").Points);
            // Shield is looked up with empty class and weapon names, so the lookup must work
            // without either.
            Assert.True(PowerUpLoader.GetPowerUpByName("Shield", 1, "", "").Invincibility);
            Assert.NotNull(PowerUpLoader.GetPowerUpByName("Frenzy", 1, "Gunner", "Spile Gun"));
            Assert.True(PowerUpLoader.GetPowerUpByName("Galaxyfire", 1, "Mage", "Fireball").Galaxyfire);

            // A magnetic definition stays magnetic in each of its levels.
            PowerUpLoader.Load(XmlReader.Create(new StringReader("<PowerUps><Powerup id=\"90\" name=\"Magnet\" magnetic=\"true\" "
                + "target=\"character\" type=\"consumable\" modifier=\"add\" animationId=\"41\" color=\"1,1,1\" intensity=\"60\">"
                + "<Level id=\"1\"><points>5</points></Level></Powerup></PowerUps>")));
            // The definition has only a points element at level 1, yet the level-1 lookup must
            // still return the magnetic type.
            Assert.IsType<MagneticPowerUp>(PowerUpLoader.GetPowerUpByName("Magnet", 1, "Gunner", "Spile Gun"));
        }

        [Fact]
        public void WavePatternsNameExistingCreatures()
        {
            GameFixture.LoadGameData();

            // GameModeLoader loads the built patterns through the content manager; no device needed.
            ContentManager content = new ContentManager(new GameServiceContainer(), "Content");
            // Patterns A, B and D are checked; the asset name becomes Data/WavePatternA and so on,
            // relative to the Content root.
            foreach (char token in new[] { 'A', 'B', 'D' })
            {
                WavePattern pattern = content.Load<WavePattern>("Data/WavePattern" + token);
                Assert.NotEmpty(pattern.Waves);

                foreach (SubWave subWave in pattern.Waves.SelectMany(w => w.SubWaves))
                {
                    Creature creature = CreatureLoader.GetCreature(subWave.CreatureId);
                    Assert.NotNull(creature);
                    // Waves may spawn only enemies, which are the ids below 1000.
                    Assert.True(creature.Id < 1000);
                    // A creature level of zero or below fails the test.
                    Assert.True(subWave.CreatureLevel >= 1);
                }
            }

            // SurvivalControl picks wave 2k or 2k+1, so Survival needs pairs.
            Assert.Equal(0, content.Load<WavePattern>("Data/WavePatternB").Waves.Count % 2);

            // Overlord Challenge ends with the overlord.
            Wave lastWave = content.Load<WavePattern>("Data/WavePatternD").Waves.Last();
            // The last wave passes if any one of its subwaves spawns a creature with the Overlord
            // controller.
            Assert.Contains(lastWave.SubWaves,
                s => CreatureLoader.GetCreature(s.CreatureId).DefaultControllerType == Creature.ControllerType.Overlord);
        }
    }
}
