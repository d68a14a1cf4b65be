using Microsoft.Xna.Framework;
using ParticleEngine;

namespace AlroZa.Generators
{
    /// <summary>
    /// Base class for particle effect generators.
    /// </summary>
    class ParticleGenerator
    {
        #region Declarations
        /// <summary>
        /// Static, so a single container is shared by every generator. The base Initialize and
        /// Update do nothing, so subclasses need not call them.
        /// </summary>
        public static GameServiceContainer GameServices;
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the initial particle count.
        /// </summary>
        /// <value>The initial particle count.</value>
        public int InitialParticleCount { get; set; }
        #endregion
        #region Initialization

        /// <summary>
        /// This method will initialize the variables stored in this class.
        /// </summary>
        public virtual void Initialize()
        {
        }
        #endregion
        #region Update and Draw
        /// <summary>
        /// Updates the particles over time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public virtual void Update(GameTime gameTime)
        {
        }
        #endregion
    }
}
