/*
 * Registers one particle system under "spark" and gives it settings whose minimum and maximum are
 * equal, so counts, lifetimes and speeds are exact. The only random parts left are direction
 * within the spread and the optional start age. Tests emit through the registry's AddParticles and
 * then step the system itself with Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ParticleEngine;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// Rules of the particle systems, run without a graphics device: settings are handed to a
    /// registered system as loading would, and particles are stepped by the system's Update.
    /// </summary>
    public class ParticleEngineTests
    {
        private static ParticleMultiSystem MakeRegistry(int count, float lifetime, float speed, float spread)
        {
            ParticleMultiSystem registry = new ParticleMultiSystem();
            registry.AddParticleSystem("Graphics/Particles/AirSystems/spark", "spark");
            // Setting Settings after registration stands in for loading. Equal bounds make every
            // burst the same size and every particle the same speed and lifetime.
            registry.FindSystem("spark").Settings = new ParticleSystemSettings
            {
                MinNumParticles = count, MaxNumParticles = count,
                MinLifetime = lifetime, MaxLifetime = lifetime,
                MinSpeed = speed, MaxSpeed = speed,
                Spread = spread,
            };
            return registry;
        }

        [Fact]
        public void BurstMakesTheSettingsCountAtThePlace()
        {
            ParticleMultiSystem registry = MakeRegistry(5, 1f, 10f, 360f);
            Vector2 where = new Vector2(30, 40);

            // Names from a damage sphere's effect list are not trimmed; unknown names are ignored.
            registry.AddParticles(new List<string> { "spark", " spark", "unknown" }, where, Vector2.Zero);

            List<Particle> particles = registry.FindSystem("spark").Particles;
            // Ten is two bursts of five: the plain name and the space-led name both reach the
            // spark system, while the unknown name adds nothing.
            Assert.Equal(10, particles.Count);
            Assert.All(particles, p => Assert.Equal(where, p.Position));
            Assert.All(particles, p => Assert.Equal(0f, p.TimeAlive));
        }

        [Fact]
        public void HeadingAndSpreadBoundDirectionsAndEmitterVelocityIsCarried()
        {
            ParticleMultiSystem registry = MakeRegistry(100, 1f, 100f, 60f);
            Vector2 emitterVelocity = new Vector2(10, 0);

            // Heading 90° with a 60° spread allows directions from 60° to 120°, half the spread on
            // each side.
            registry.AddParticles("spark", Vector2.Zero, emitterVelocity, 90f, false);

            foreach (Particle particle in registry.FindSystem("spark").Particles)
            {
                // Subtracting the emitter's velocity leaves the particle's own motion, whose
                // length must be exactly the fixed speed of 100.
                Vector2 own = particle.Velocity - emitterVelocity;
                float degrees = MathHelper.ToDegrees((float)Math.Atan2(own.Y, own.X));
                Assert.InRange(degrees, 60f - 0.01f, 120f + 0.01f);
                Assert.Equal(100f, own.Length(), 2);
            }
        }

        [Fact]
        public void ParticlesMoveAgeAndAreGoneAfterTheirLife()
        {
            ParticleMultiSystem registry = MakeRegistry(3, 1f, 100f, 0f);
            registry.AddParticles("spark", new Vector2(5, 5), Vector2.Zero, 0f, false);
            ParticleSystem system = registry.FindSystem("spark");

            system.Update(0.5f);
            Assert.All(system.Particles, p => Assert.Equal(0.5f, p.Age, 3));
            // Speed 100 along heading 0 for 0.5 s moves each particle from x = 5 to 5 + 50 = 55.
            Assert.All(system.Particles, p => Assert.Equal(55f, p.Position.X, 2));

            // This brings the age to 1.1 s, past the 1 s lifetime, so every particle is removed.
            system.Update(0.6f);
            Assert.Empty(system.Particles);
        }

        [Fact]
        public void RandomTimeAliveStartsParticlesPartWayThroughTheirLife()
        {
            ParticleMultiSystem registry = MakeRegistry(50, 2f, 0f, 0f);

            // The true flag starts particles part way through their life. With a 2 s lifetime,
            // each start time lies between 0 and 2, and among 50 particles at least one must be
            // above zero.
            registry.AddParticles("spark", Vector2.Zero, Vector2.Zero, 0f, true);

            List<Particle> particles = registry.FindSystem("spark").Particles;
            Assert.All(particles, p => Assert.InRange(p.TimeAlive, 0f, 2f));
            Assert.Contains(particles, p => p.TimeAlive > 0f);
        }

        [Fact]
        public void RemoveAllSystemsEmptiesTheRegistry()
        {
            ParticleMultiSystem registry = MakeRegistry(5, 1f, 10f, 360f);

            registry.RemoveAllSystems();

            Assert.Null(registry.FindSystem("spark"));
            // Emitting to a name that is no longer registered must not throw; the test passes just
            // by reaching the end.
            registry.AddParticles("spark", Vector2.Zero, Vector2.Zero);
        }
    }
}
