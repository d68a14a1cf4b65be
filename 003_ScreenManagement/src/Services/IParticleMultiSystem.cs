/*
 * Declares a service that spawns named particle systems at a position with a velocity, for one
 * name or a list, optionally with heading and random lifetime, and draws them and binds them to a
 * GameScreen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ScreenManagement.Services
{
    public interface IParticleMultiSystem
    {
        void AddParticles(List<string> systems, Vector2 where, Vector2 velocity);

        void AddParticles(string system, Vector2 where, Vector2 velocity);

        void AddParticles(string system, Vector2 where, Vector2 velocity, float heading, bool randomTimeAlive );

        void Draw();

        void AttachToGameScreen(GameScreen gameScreen);
    }
}
