/*
 * Special that creates one bat 100 units ahead of the position along the orientation. The bat gets
 * the bat controller with a nearest-target selector, has the heroes as its targets, and has its
 * experience set to zero. Going by the argument order used when waves spawn creatures, the active
 * hero count is passed as its damage multiplier.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace AlroZa.Creatures.Specials
{
    class BatSpawning : Special
    {
        public override void Trigger(Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Vector2 orientation)
        {
            Creature newBat;

            //Instanciate creature one meter before player
            newBat = Playfield.CreatureManager.CreateCreature(15, TorteNor.Team.Zombies, 1, 1, PlayerState.ActiveHeroes.Count(), position + (100 * orientation));

            // Creation can return null, in which case no bat appears.
            if (newBat == null) 
                return;
            
            newBat.SetController(Creature.ControllerType.Bat);

            newBat.Controller.TargetSelector = new Controller.NearestTargetSelector();

            //Store the list of possible targets
            newBat.SetTargets(Playfield.CreatureManager.TeamMembers[TorteNor.Team.Heroes]);

            //Inhibit levelup of Creature
            newBat.Attributes.Experience = 0;
        }
    }
}
