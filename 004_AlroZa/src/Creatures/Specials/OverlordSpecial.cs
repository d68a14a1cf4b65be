using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiroDor;
using TorteNor;

namespace AlroZa.Creatures.Specials
{
    /// <summary>
    /// Boss special that performs one of three attacks chosen at random on each trigger.
    /// </summary>
    class OverlordSpecial : Special
    {
        public override void Trigger(Vector2 position, Vector2 orientation)
        {
            int specialChoice = BpRandom.GetRandomInteger(1, 3);

            switch (specialChoice)
            {
                // Each bat gets its own random direction.
                case 1: 
                    SpawnBat(position);
                    SpawnBat(position);
                    break;
                case 2:
                    SpawnBombs(30);
                    break;
                case 3:
                    LaunchChaosFire();
                    break;
            }
        }

        private void LaunchChaosFire()
        {
            caster_.BattleGear.LaunchChaosfire();
        }

        /// <summary>
        /// Places a bunch of explosives at random non-overlapping positions inside the playfield
        /// </summary>
        private void SpawnBombs(int amount)
        {
            // The playfield is split into 150-unit cells, and bombs use interior cells only. With
            // a limit of 10, cell (3, 2) has the key 2 × 10 + 3 = 23. The key is unique because x
            // stays below horizontalGridLimit. amount must stay below the number of interior
            // cells, because the loop retries until it finds an unused cell.
            int gridDimension = 150;

            int horizontalGridLimit = Playfield.Width / gridDimension;
            int verticalGridLimit = Playfield.Height / gridDimension;

            List<int> gridCheck = new List<int>();

            for(int i = 0; i < amount; i++)
            {
                int x, y;

                do
                {
                    // choose random positions
                    x = BpRandom.GetRandomInteger(1, horizontalGridLimit - 1);
                    y = BpRandom.GetRandomInteger(1, verticalGridLimit - 1);
                }
                // this prevents bombs from being stacked on top of eachother
                while (gridCheck.Contains(y * horizontalGridLimit + x));

                // for a proper collision detection, add the positions to the gridCheck list
                gridCheck.Add(y * horizontalGridLimit + x);

                // translate into positions in the playfield
                Vector2 position = new Vector2(x * gridDimension, y * gridDimension);
                // add a small variation       
                int dx = BpRandom.GetRandomInteger(-gridDimension / 3, gridDimension / 3);
                // The offset is at most ±50 on each axis. Cell centres are 150 apart, so
                // neighbouring bombs stay at least 50 apart along an axis.
                int dy = BpRandom.GetRandomInteger(-gridDimension / 3, gridDimension / 3);
                position.X += dx;
                position.Y += dy;

                int type = BpRandom.GetRandomInteger(1, 3);
                short time = (short)BpRandom.GetRandomInteger(2900, 3800);

                caster_.BattleGear.PlaceExplosive(position, caster_, 250, 300, time, false, type, Explosive.BombType.OverlordBomb);
            }
        }

        private void SpawnBat(Vector2 approximatePosition)
        {
            Vector2 direction = BpRandom.GetRandomUnitVector2();
            // The bat appears 300 units from the given position in a random direction.
            Vector2 spawnPosition = approximatePosition + direction * 300;

            Creature c = Playfield.CreatureManager.CreateCreature(15, Team.Zombies, 4, 1, 1, spawnPosition);

            // CreateCreature can return null, and then no bat is added.
            if (c != null)
            {
                c.ColorTint = Color.Lime;
                c.Attributes.Speed += 1; // speed up bats spawned by overlord, so the lack of regenerating life... doesn't hurt too much
                c.Attributes.Experience = 0;
                c.Animation.DrawScale = 1.4f;
                c.Orientation = Vector2.UnitY;
                c.Controller = new Controller.BatController(c);
                c.SetTargets(Playfield.CreatureManager.TeamMembers[Team.Heroes]);
            }
        }
    }
}
