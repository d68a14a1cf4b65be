using Microsoft.Xna.Framework;

namespace AlroZa.Creatures
{
    /// <summary>
    /// Spawns creatures onto the playfield
    /// </summary>
    interface ICreatureSpawner
    {
        ScreenComponents.CreatureManager CreatureManager { get; set; }

        /// <summary>
        /// Spawners scale sub waves by the count given here.
        /// </summary>
        void SetNumberOfPlayers(int n);

        void TriggerSpawn();

        void Update(GameTime gameTime);
    }
}
