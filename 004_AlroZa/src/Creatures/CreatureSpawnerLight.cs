/*
 * Releases batches of five undead at random border positions, aimed at the Heroes team, every few
 * seconds while the creature count is under Constants.MaxCreatures. Update checks the timer and
 * the limit, and SpawnCreatures does the creation. GetRandomUndeadId maps one random float onto
 * the descending thresholds in chances_, which pair by index with ids_. TriggerSpawn runs a batch
 * at once, skipping both checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlroZa.ScreenComponents;
using Microsoft.Xna.Framework;
using MiroDor;
using TorteNor;

namespace AlroZa.Creatures
{
    class CreatureSpawnerLight:ICreatureSpawner
    {
        enum SpawnPoint
        {
            Top,
            Left,
            Bottom,
            Right
        }

        private int spawnFrequency_ = 3; //(in seconds)

        private List<float> chances_ = new List<float>() { 0.6f, 0.4f, 0.2f, 0.1f, 0.05f, 0f };
        private List<int> ids_ = new List<int>() { 1, 2, 3, 8, 10, 12 };

        private double lastSpawnTimepoint_;
        private int numberOfPlayers_;

        #region ICreatureSpawner Members

        public CreatureManager CreatureManager { get; set; }

        #endregion

        public void Update(GameTime gameTime)
        {
            bool intervalElapsed = gameTime.TotalGameTime.TotalMilliseconds > lastSpawnTimepoint_ + spawnFrequency_ * 1000;
            // A zero timestamp means no batch has run yet, so the first Update spawns at once;
            // after a batch at 4000 ms, the next waits until past 7000 ms.
            bool firstSpawn = lastSpawnTimepoint_ == 0;
            bool timeSpawn = intervalElapsed || firstSpawn;

            bool upperlimit = CreatureManager.Creatures.Count < Constants.MaxCreatures;
            if (timeSpawn && upperlimit)
            {
                SpawnCreatures();
                lastSpawnTimepoint_ = gameTime.TotalGameTime.TotalMilliseconds;
            }
        }
     

        private int GetRandomUndeadId()
        {
            float rand = BpRandom.GetRandomFloat();
            // Thresholds are tested from highest to lowest and the first one below rand wins: rand
            // 0.7 gives id 1, rand 0.5 gives id 2, and rand 0.03 gives id 12.
            for (int i = 0; i < chances_.Count; i++)
            {
                if(rand > chances_[i])
                    return ids_[i];
            }
            return 0;
        }

        private void SpawnCreatures()
        {
            for (int i = 0; i < 5; i++)
            {
                Creature undead = Playfield.CreatureManager.CreateCreature(GetRandomUndeadId(), Team.Zombies, 1, numberOfPlayers_, 1f, Playfield.GetRandomBorderPosition());

                // A null creature ends the whole batch, not just that slot.
                if (undead == null)
                    return;

                undead.SetTargets(CreatureManager.TeamMembers[Team.Heroes]);
            }
        }

        #region ICreatureSpawner Members


        void ICreatureSpawner.SetNumberOfPlayers(int n)
        {
            numberOfPlayers_ = n;
        }

        #endregion


        #region ICreatureSpawner Members


        public void TriggerSpawn()
        {
            SpawnCreatures();
        }

        #endregion
    }
}
