using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleEngine
{
    /// <summary>
    /// One named particle system: its settings asset, its settings and texture once loaded, and its
    /// live particles.
    /// </summary>
    internal class ParticleSystem
    {
        #region Members

        private static Random random_ = new Random();

        private string settingsAsset_;
        private List<Particle> particles_ = new List<Particle>();

        #endregion

        #region Constructor and Load

        /// <summary>
        /// Creates a system whose settings are read from the given asset when it is loaded.
        /// </summary>
        /// <param name="settingsAsset">asset name of the ParticleSystemSettings</param>
        public ParticleSystem(string settingsAsset)
        {
            settingsAsset_ = settingsAsset;
        }

        /// <summary>
        /// Loads the settings and the texture they name. Until then the system makes no particles.
        /// </summary>
        /// <param name="content">the content manager the assets are read from</param>
        public void Load(ContentManager content)
        {
            Settings = content.Load<ParticleSystemSettings>(settingsAsset_);
            Texture = content.Load<Texture2D>(Settings.TextureName);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The settings, or null while the system is not loaded.
        /// </summary>
        public ParticleSystemSettings Settings { get; set; }

        /// <summary>
        /// The particle texture, or null while the system is not loaded.
        /// </summary>
        public Texture2D Texture { get; set; }

        /// <summary>
        /// The live particles.
        /// </summary>
        public List<Particle> Particles
        {
            get { return particles_; }
        }

        #endregion

        #region Particles

        /// <summary>
        /// Makes one burst of particles at a place. Each flies off within Spread degrees around the
        /// heading, and the emitter's velocity is added to its own.
        /// </summary>
        /// <param name="where">the place in playfield pixels</param>
        /// <param name="velocity">the emitter's velocity in pixels per second</param>
        /// <param name="heading">the direction in degrees, 0 along +X, 90 along +Y</param>
        /// <param name="randomTimeAlive">true starts each particle at a random point of its life</param>
        public void AddParticles(Vector2 where, Vector2 velocity, float heading, bool randomTimeAlive)
        {
            if (Settings == null)
            {
                return;
            }

            int count = random_.Next(Settings.MinNumParticles, Settings.MaxNumParticles + 1);

            for (int i = 0; i < count; i++)
            {
                float degrees = heading + RandomBetween(-Settings.Spread / 2f, Settings.Spread / 2f);
                float radians = MathHelper.ToRadians(degrees);
                Vector2 direction = new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));

                Particle particle = new Particle();
                particle.Position = where;
                particle.Velocity = direction * RandomBetween(Settings.MinSpeed, Settings.MaxSpeed) + velocity;
                particle.Lifetime = RandomBetween(Settings.MinLifetime, Settings.MaxLifetime);

                if (randomTimeAlive)
                {
                    particle.TimeAlive = RandomBetween(0f, particle.Lifetime);
                }

                particles_.Add(particle);
            }
        }

        /// <summary>
        /// Moves and ages every particle; those at the end of their life are removed.
        /// </summary>
        /// <param name="elapsedSeconds">seconds since the last update</param>
        public void Update(float elapsedSeconds)
        {
            for (int i = particles_.Count - 1; i >= 0; i--)
            {
                Particle particle = particles_[i];
                particle.TimeAlive += elapsedSeconds;

                if (particle.TimeAlive >= particle.Lifetime)
                {
                    particles_.RemoveAt(i);
                    continue;
                }

                particle.Position += particle.Velocity * elapsedSeconds;
            }
        }

        /// <summary>
        /// Removes every particle.
        /// </summary>
        public void Clear()
        {
            particles_.Clear();
        }

        private static float RandomBetween(float min, float max)
        {
            return min + (float)random_.NextDouble() * (max - min);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the particles in playfield pixels inside a batch of their own, fading colour, alpha
        /// and scale from the start to the end settings over each particle's life.
        /// </summary>
        /// <param name="spriteBatch">a sprite batch that is not begun</param>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (Texture == null || particles_.Count == 0)
            {
                return;
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, Settings.AdditiveBlend ? BlendState.Additive : BlendState.AlphaBlend);

            Vector2 origin = new Vector2(Texture.Width / 2f, Texture.Height / 2f);

            foreach (Particle particle in particles_)
            {
                float age = particle.Age;
                Color color = Color.Lerp(Settings.StartColor, Settings.EndColor, age);
                // The textures have premultiplied alpha, so the tint is premultiplied as well.
                Color tint = new Color(color.R, color.G, color.B) * (color.A / 255f);
                float scale = MathHelper.Lerp(Settings.StartScale, Settings.EndScale, age);

                spriteBatch.Draw(Texture, particle.Position, null, tint, 0f, origin, scale, SpriteEffects.None, 0f);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
