using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using ScreenManagement.Services;
using TorteNor;
using AlroZa.Creatures;
using AlroZa.Loader;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// Runs alone: it loads the game data and uses the playfield's static managers.
    /// </summary>
    [CollectionDefinition("Playfield", DisableParallelization = true)]
    public class PlayfieldCollection
    {
    }

    /// <summary>
    /// A killed creature ends Dead and switched off, so the creature manager drops it and a wave can clear.
    /// </summary>
    [Collection("Playfield")]
    public class CreatureLifecycleTests
    {
        /// <summary>
        /// Answers every call with nothing: stands in for the sound and particle services.
        /// </summary>
        public class Silent : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                return null;
            }
        }

        private static void Setup()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "004_AlroZa/Content/Data/creatureData.xml")))
            {
                dir = dir.Parent;
            }
            Directory.SetCurrentDirectory(Path.Combine(dir.FullName, "004_AlroZa"));

            GameState.GameTime = new GameTime();
            AnimationLoader.Initialize();
            PowerUpLoader.Initialize();
            DamageSphereLoader.Initialize();
            ProjectileLoader.Initialize();
            WeaponLoader.Initialize();
            AttackPatternLoader.Initialize();
            CreatureLoader.Initialize();

            GameObject.Sound = DispatchProxy.Create<ISoundMaster, Silent>();
            GameObject.ParticleMultiSystem = DispatchProxy.Create<IParticleMultiSystem, Silent>();
            Playfield.Initialize();
            GameObject.TeamMembers = Playfield.CreatureManager.TeamMembers;
        }

        [Fact]
        public void AKilledZombieEndsDeadAndLeavesTheField()
        {
            Setup();
            Creature zombie = Playfield.CreatureManager.CreateCreature(1, Team.Zombies, 1, 1, 1, new Vector2(500, 500));
            Assert.Equal(1, Playfield.CreatureManager.Creatures.CountTeamMembers(Team.Zombies));

            zombie.Kill();
            Assert.Equal(CreatureState.Dying, zombie.State);

            Playfield.CreatureManager.Update(new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(16)));

            Assert.Equal(CreatureState.Dead, zombie.State);
            Assert.False(zombie.Active);
            Assert.Empty(Playfield.CreatureManager.Creatures);
            Assert.Empty(Playfield.CreatureManager.TeamMembers[Team.Zombies]);
        }
    }
}
