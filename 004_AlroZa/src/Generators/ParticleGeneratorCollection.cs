using System.Collections.Generic;
using ScreenManagement;
using Microsoft.Xna.Framework;

namespace AlroZa.Generators
{
    /// <summary>
    /// collection of particle generators
    /// </summary>
    class ParticleGeneratorCollection : ScreenComponent
    {
        private List<ParticleGenerator> generators_ = new List<ParticleGenerator>();

        /// <summary>
        /// adds a generator to the collection
        /// </summary>
        /// <param name="generator"></param>
        public void AddGenerator(ParticleGenerator generator, int particleCount)
        {
            // A null generator is silently ignored.
            if (generator != null)
            {
                generator.InitialParticleCount = particleCount;
                generators_.Add(generator);
            }
        }

        /// <summary>
        /// initializes a particle generator, i.e. resetting the particle pool
        /// must be called before entering the update loop
        /// </summary>
        public void Initialize()
        {
            // Only generators added before this call are initialized.
            foreach (ParticleGenerator generator in generators_)
                generator.Initialize();
        }

        /// <summary>
        /// remove a generator from the update loop
        /// </summary>
        /// <param name="generator"></param>
        public void RemoveGenerator(ParticleGenerator generator)
        {
            // Removing a generator that is not in the list does nothing.
            generators_.Remove(generator);
        }

        /// <summary>
        /// update logic
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Adding or removing generators from inside a generator's Update changes the list
            // during this foreach and throws InvalidOperationException.
            foreach (ParticleGenerator generator in generators_)
                generator.Update(gameTime);
        }
    }
}
