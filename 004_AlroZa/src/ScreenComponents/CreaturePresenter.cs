/*
 * Shows a bestiary: on the first Update it places one instance of every loaded creature type in a
 * display grid. The other spawner members do nothing.
 */
using Microsoft.Xna.Framework;
using System.Linq;
using AlroZa.Creatures;
using AlroZa.Loader;
using AlroZa.Misc;
using TorteNor;

namespace AlroZa.ScreenComponents
{
    /// <summary>
    /// Bestiary
    /// </summary>
    class CreaturePresenter : ICreatureSpawner
    {
        public CreatureManager CreatureManager { get; set; }

        bool spawnedCreatures_;

        /// <summary>
        /// Creatures go six to a row, with x starting at 100 and stepping 250 and rows 250 apart.
        /// For index 7 that gives row 1 and x 350, so the creature is spawned at (450, 400).
        /// </summary>
        void SpawnCreatures()
        {
            float width = 150;
            float x = 100;
            int creaturesPerRow = 6;
            int row = 0;
            int heightDifference = 250;

            for (int i = 0; i < CreatureLoader.CreatureCollection.Count() ; i++)
            {
                row = i / creaturesPerRow;
                if (i % creaturesPerRow == 0)
                {
                    x = 100;
                }
                else
                {
                    x += width + 100;
                }

                // Creatures are created through Playfield.CreatureManager with Team.None and
                // marked for display.
                Creature c = Playfield.CreatureManager.CreateCreature(CreatureLoader.CreatureCollection[i].Id, Team.None, 1, 1, 1, new Vector2(x + 100, 150 + heightDifference * row));
                c.Display = true;      
            }
        }

        public void SetNumberOfPlayers(int n)
        {
        }

        public void TriggerSpawn()
        {
        }

        public void Update(GameTime gameTime)
        {
            if (!spawnedCreatures_)
            {
                SpawnCreatures();
                // The flag is set after spawning so the grid is built only once.
                spawnedCreatures_ = true;
            }
        }
    }
}
