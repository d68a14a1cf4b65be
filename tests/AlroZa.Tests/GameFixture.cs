using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using ScreenManagement.Services;
using TorteNor;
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
    /// Loads the game data and sets up the playfield for the tests in the "Playfield" collection.
    /// </summary>
    public static class GameFixture
    {
        #region Services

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

        #endregion

        #region Setup

        /// <summary>
        /// Makes the repository's 004_AlroZa folder the working directory (the loaders open
        /// Content/Data/... relative to it) and runs the loaders in the order AlroZaGame uses.
        /// Each call loads afresh.
        /// </summary>
        public static void LoadGameData()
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
        }

        /// <summary>
        /// Loads the game data, wires the sound and particle services (silent when not given) and
        /// starts a fresh playfield.
        /// </summary>
        public static void SetupPlayfield(ISoundMaster sound = null, IParticleMultiSystem particles = null)
        {
            LoadGameData();
            GameObject.Sound = sound ?? DispatchProxy.Create<ISoundMaster, Silent>();
            GameObject.ParticleMultiSystem = particles ?? DispatchProxy.Create<IParticleMultiSystem, Silent>();
            Playfield.Initialize();
            GameObject.TeamMembers = Playfield.CreatureManager.TeamMembers;
        }

        #endregion
    }
}
