/*
 * Spawns fog particles at random playfield positions into the "fogSystem" of the registered
 * particle service. Initialize seeds InitialParticleCount particles with randomized lifetimes, and
 * Update then adds one more each time idle time passes 550 ms.
 */
using Microsoft.Xna.Framework;
using MiroDor;
using ScreenManagement.Services;
using Microsoft.Xna.Framework.Graphics;


namespace AlroZa.Generators
{
    class FogGenerator : ParticleGenerator
    {
        double timeIdle_ = 0;
        int frequency_ = 550; // calculated for 100 particles

        public override void Update(GameTime gameTime)
        {
            // Milliseconds is only the millisecond component of the elapsed TimeSpan, so it equals
            // the whole frame time only for frames shorter than one second.
            timeIdle_ += gameTime.ElapsedGameTime.Milliseconds;
            if (timeIdle_ > frequency_)
            {
                GenerateFog(false);
                // Resetting to zero drops any time beyond the threshold, so each Update adds at
                // most one particle.
                timeIdle_ = 0;
            }
        }

        public override void Initialize()
        {
            for (int i = 0; i < InitialParticleCount; i++)
            {
                GenerateFog(true);
            }
        }

        private void GenerateFog(bool randomTimeAlive)
        {
            float posX = BpRandom.GetRandomInteger(0, Playfield.Width);
            float posY = BpRandom.GetRandomInteger(0, Playfield.Height);
            Vector2 position = new Vector2(posX, posY);
            IParticleMultiSystem particlesystem = GameServices.GetService(typeof(IParticleMultiSystem)) as IParticleMultiSystem;
            particlesystem.AddParticles("fogSystem", position, Vector2.Zero, 0.0f, randomTimeAlive);

        }
    }
}
