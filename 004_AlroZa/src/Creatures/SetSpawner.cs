/*
 * Spawns zombie-team creatures at random playfield border positions on a fixed interval while the
 * creature manager holds fewer than the maximum creature count. Update checks the timer and the
 * cap, and SpawnCreature creates a creature with a random id from the set and aims it at the
 * heroes team. TriggerSpawn forces one spawn outside that schedule. CreatureManager must be
 * assigned before the first Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using TorteNor;
using MiroDor;
using AlroZa.ScreenComponents;

namespace AlroZa.Creatures
{
    class SetSpawner : ICreatureSpawner
    {
        private int spawnFrequency_ = 30;
        private double lastSpawnTimepoint_;

        public CreatureManager CreatureManager { get; set; }
        List<int> idSet_;

        private int numberOfPlayers_;

        enum SpawnPoint
        {
            Top,
            Left,
            Bottom,
            Right
        }

        public SetSpawner(List<int> idSet, int spawnFrequency)
        {
            idSet_ = idSet;
            spawnFrequency_ = spawnFrequency;
        }

        public void Update(GameTime gameTime)
        {
            // spawnFrequency_ is in seconds, so with 30 and a last spawn at 10000 ms the next
            // spawn comes after 40000 ms. A zero timepoint means nothing has spawned yet, so the
            // first Update spawns at once.
            bool spawnTimeElapsed = gameTime.TotalGameTime.TotalMilliseconds > lastSpawnTimepoint_ + spawnFrequency_ * 1000 || lastSpawnTimepoint_ == 0;
            bool screenNotFull = CreatureManager.Creatures.Count < Constants.MaxCreatures;

            if (spawnTimeElapsed)
            {
                if (screenNotFull)
                {
                    SpawnCreature();
                    // This is advanced only on an actual spawn. While the cap is reached the timer
                    // stays expired, and a creature appears on the first Update after a slot
                    // frees.
                    lastSpawnTimepoint_ = gameTime.TotalGameTime.TotalMilliseconds;
                }
            }
        }

        private int GetRandomUndeadId()
        {
            // Only the first and last list entries serve as bounds, so the list must be non-empty
            // and ordered, and the entries between them are never read.
            return BpRandom.GetRandomInteger(idSet_[0], idSet_[idSet_.Count() - 1]);
        }

        void ICreatureSpawner.SetNumberOfPlayers(int n)
        {
            numberOfPlayers_ = n;
        }

        private void SpawnCreature()
        {
            Creature creature = CreatureManager.CreateCreature(GetRandomUndeadId(), Team.Zombies, 1, numberOfPlayers_, 1.0f, Playfield.GetRandomBorderPosition());
            // A null creature means the manager declined to create one, so no targets are set.
            if (creature == null) return;

            creature.SetTargets(CreatureManager.TeamMembers[Team.Heroes]);
        }

        public void TriggerSpawn()
        {
            // Ignores both the interval and the creature cap, and leaves the spawn timer
            // untouched.
            SpawnCreature();
        }
    }
}
