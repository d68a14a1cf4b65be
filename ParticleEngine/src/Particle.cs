using Microsoft.Xna.Framework;

namespace ParticleEngine
{
    /// <summary>
    /// One particle: where it is, how it moves and how far through its life it is.
    /// </summary>
    internal class Particle
    {
        #region Properties

        /// <summary>
        /// Position in playfield pixels.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// Velocity in playfield pixels per second.
        /// </summary>
        public Vector2 Velocity { get; set; }

        /// <summary>
        /// Seconds the particle has lived so far.
        /// </summary>
        public float TimeAlive { get; set; }

        /// <summary>
        /// Seconds the particle lives in all.
        /// </summary>
        public float Lifetime { get; set; }

        /// <summary>
        /// How far through its life the particle is, from 0 (born) to 1 (dead). A particle with no
        /// lifetime counts as dead.
        /// </summary>
        public float Age
        {
            get { return Lifetime > 0 ? TimeAlive / Lifetime : 1f; }
        }

        #endregion
    }
}
