using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
using ScreenManagement.Services;

namespace ParticleEngine
{
    /// <summary>
    /// A registry of named particle systems. Systems are registered by settings asset before any
    /// graphics device exists; their settings and textures are loaded, and their particles updated,
    /// once the registry is attached to a game screen.
    /// </summary>
    public class ParticleMultiSystem : IParticleMultiSystem
    {
        #region Members

        private Dictionary<string, ParticleSystem> systems_ = new Dictionary<string, ParticleSystem>();
        private GameScreen gameScreen_;
        private SpriteBatch spriteBatch_;

        #endregion

        #region Registry

        /// <summary>
        /// Registers a system under a name. Its settings are loaded when the registry is attached to a
        /// game screen. A name registered again is replaced.
        /// </summary>
        /// <param name="settingsAsset">asset name of the system's ParticleSystemSettings</param>
        /// <param name="systemName">the name effects use to choose the system</param>
        public void AddParticleSystem(string settingsAsset, string systemName)
        {
            systems_[systemName] = new ParticleSystem(settingsAsset);
        }

        /// <summary>
        /// Removes every system and its particles.
        /// </summary>
        public void RemoveAllSystems()
        {
            systems_.Clear();
        }

        /// <summary>
        /// Finds a system by name. Surrounding spaces are ignored, since names read from comma lists
        /// are not trimmed. An unknown name is logged and gives null.
        /// </summary>
        /// <param name="systemName">the system's name</param>
        internal ParticleSystem FindSystem(string systemName)
        {
            ParticleSystem system;

            if (systemName != null && systems_.TryGetValue(systemName.Trim(), out system))
            {
                return system;
            }

            Debug.WriteLine("ParticleMultiSystem: no particle system named '" + systemName + "'");
            return null;
        }

        #endregion

        #region Particles

        /// <summary>
        /// Makes a burst of each of the named systems at one place.
        /// </summary>
        public void AddParticles(List<string> systems, Vector2 where, Vector2 velocity)
        {
            foreach (string system in systems)
            {
                AddParticles(system, where, velocity, 0f, false);
            }
        }

        /// <summary>
        /// Makes a burst of the named system at a place, with heading 0.
        /// </summary>
        public void AddParticles(string system, Vector2 where, Vector2 velocity)
        {
            AddParticles(system, where, velocity, 0f, false);
        }

        /// <summary>
        /// Makes a burst of the named system at a place. Unknown names are ignored.
        /// </summary>
        /// <param name="system">the system's name</param>
        /// <param name="where">the place in playfield pixels</param>
        /// <param name="velocity">the emitter's velocity, carried into the particles</param>
        /// <param name="heading">the direction in degrees, 0 along +X, 90 along +Y</param>
        /// <param name="randomTimeAlive">true starts each particle at a random point of its life</param>
        public void AddParticles(string system, Vector2 where, Vector2 velocity, float heading, bool randomTimeAlive)
        {
            ParticleSystem particleSystem = FindSystem(system);

            if (particleSystem != null)
            {
                particleSystem.AddParticles(where, velocity, heading, randomTimeAlive);
            }
        }

        #endregion

        #region Attach, Update and Draw

        /// <summary>
        /// Takes the screen's sprite batch and content, loads every system's settings and texture,
        /// clears old particles and has the screen update the particles each frame from now on.
        /// </summary>
        /// <param name="gameScreen">the screen the particles live on</param>
        public void AttachToGameScreen(GameScreen gameScreen)
        {
            gameScreen_ = gameScreen;
            spriteBatch_ = gameScreen.ScreenManager.SpriteBatch;

            ContentManager content = gameScreen.ContentManager ?? gameScreen.ScreenManager.ContentManager;

            foreach (ParticleSystem system in systems_.Values)
            {
                system.Clear();
                system.Load(content);
            }

            gameScreen.AddComponent(new ParticleUpdater(this));
        }

        /// <summary>
        /// Moves and ages the particles of every system.
        /// </summary>
        private void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (ParticleSystem system in systems_.Values)
            {
                system.Update(elapsedSeconds);
            }
        }

        /// <summary>
        /// Draws every system in playfield pixels, each in a sprite batch of its own. Does nothing
        /// before the registry is attached to a game screen.
        /// </summary>
        public void Draw()
        {
            if (spriteBatch_ == null)
            {
                return;
            }

            foreach (ParticleSystem system in systems_.Values)
            {
                system.Draw(spriteBatch_);
            }
        }

        #endregion

        #region ParticleUpdater

        /// <summary>
        /// The screen component through which the attached screen updates the particles. One left on
        /// an earlier screen does nothing.
        /// </summary>
        private class ParticleUpdater : ScreenComponent
        {
            private ParticleMultiSystem multiSystem_;

            public ParticleUpdater(ParticleMultiSystem multiSystem)
            {
                multiSystem_ = multiSystem;
            }

            public override void Update(GameTime gameTime)
            {
                if (Parent == multiSystem_.gameScreen_)
                {
                    multiSystem_.Update(gameTime);
                }
            }
        }

        #endregion
    }
}
