/*
 * Contract for generators working on a GenericGameObjectManager, told the player count and when
 * each wave starts and finishes spawning.
 */
using ScreenManagement;
using AlroZa.ScreenComponents;
using Microsoft.Xna.Framework;

namespace AlroZa.Generators
{
    interface IGameObjectGenerator
    {
        GenericGameObjectManager Manager { get; set; }

        void Update(GameTime gameTime);

        void SetNumberOfPlayers(int n);

        void WaveStarted(int waveNumber);
        void WaveFinishedSpawning(int waveNumber);
        void Initialize();
    }
}
