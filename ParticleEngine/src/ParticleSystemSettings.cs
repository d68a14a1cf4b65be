using Microsoft.Xna.Framework;

namespace ParticleEngine
{
    /// <summary>
    /// The settings of one particle system. Loaded with Content.Load&lt;ParticleSystemSettings&gt; from
    /// an XML asset that the content builder turns into an XNB with its reflective writer, so every
    /// setting is a public property, read in the order declared here.
    /// </summary>
    public class ParticleSystemSettings
    {
        #region Properties

        /// <summary>
        /// Asset name of the particle texture, loaded when the system is attached to a game screen.
        /// </summary>
        public string TextureName { get; set; }

        /// <summary>
        /// Fewest particles made by one burst.
        /// </summary>
        public int MinNumParticles { get; set; }

        /// <summary>
        /// Most particles made by one burst.
        /// </summary>
        public int MaxNumParticles { get; set; }

        /// <summary>
        /// Shortest life of a particle, in seconds.
        /// </summary>
        public float MinLifetime { get; set; }

        /// <summary>
        /// Longest life of a particle, in seconds.
        /// </summary>
        public float MaxLifetime { get; set; }

        /// <summary>
        /// Slowest start speed of a particle, in playfield pixels per second.
        /// </summary>
        public float MinSpeed { get; set; }

        /// <summary>
        /// Fastest start speed of a particle, in playfield pixels per second.
        /// </summary>
        public float MaxSpeed { get; set; }

        /// <summary>
        /// Width in degrees of the cone around the heading that particles fly in; 360 is all round.
        /// </summary>
        public float Spread { get; set; }

        /// <summary>
        /// Colour and alpha of a particle when it is born.
        /// </summary>
        public Color StartColor { get; set; }

        /// <summary>
        /// Colour and alpha of a particle when it dies; it fades from StartColor to this over its life.
        /// </summary>
        public Color EndColor { get; set; }

        /// <summary>
        /// Scale of the texture when a particle is born.
        /// </summary>
        public float StartScale { get; set; }

        /// <summary>
        /// Scale of the texture when a particle dies.
        /// </summary>
        public float EndScale { get; set; }

        /// <summary>
        /// True draws the system with additive blending, false with alpha blending.
        /// </summary>
        public bool AdditiveBlend { get; set; }

        #endregion
    }
}
