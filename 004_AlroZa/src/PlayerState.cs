/*
 * Holds the global player slots and answers questions about them. It counts players, lists their
 * heroes and checks whether all heroes are dead. It also builds class descriptions for display,
 * revives dead heroes and credits kills. Slot indices run from 0 to Constants.MaxPlayers - 1, and
 * a null slot is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using AlroZa.Creatures;
using TorteNor;

namespace AlroZa
{
    static class PlayerState
    {
        public static Player[] Players = new Player[Constants.MaxPlayers];
        public static bool MouseInUse;

        /// <summary>
        /// Returns the number of active players.
        /// </summary>
        public static int NumberOfPlayers
        {
            get
            {
                int count = 0;
                
                for (int i = 0; i < Constants.MaxPlayers; i++)
                {
                    if (Players[i] != null)
                        count++;
                }

                return count;
            }
        }

        /// <summary>
        /// A new list is built on every access. It skips empty slots and players with no
        /// ControllingHero, so the count can be lower than NumberOfPlayers.
        /// </summary>
        public static List<Hero> ActiveHeroes
        {
            get
            {
                List<Hero> heroes = new List<Hero>();
                for (int i = 0; i < Constants.MaxPlayers; i++)
                {
                    if (Players[i] != null && Players[i].ControllingHero != null)
                        heroes.Add(Players[i].ControllingHero);
                }

                return heroes;
            }
        }

        /// <summary>
        /// A class not covered by the switch gets a description with every field left at its
        /// default.
        /// </summary>
        public static ClassDescription GetClassDescription(CharacterClass characterClass)
        {
            ClassDescription description = new ClassDescription();
           
            switch (characterClass)
            {
                case CharacterClass.Gunner:
                    description.ClassName = "GUNNER";
                    description.Weapon = "Spilegun";
                    description.Damage = "Average";
                    description.Firerate = "Low";
                    description.Speed = "Slow";
                    description.Life = "High";
                    description.Secondary = "Bomb";
                    description.Special = "Frenzy";
                    break;

                case CharacterClass.Rogue:
                    description.ClassName = "ROGUE";
                    description.Weapon = "Crossbow";
                    description.Damage = "Low";
                    description.Firerate = "High";
                    description.Speed = "Fast";
                    description.Life = "Average";
                    description.Secondary = "Spikes";
                    description.Special = "Decoy";
                    break;

                case CharacterClass.Mage:
                    description.ClassName = "MAGE";
                    description.Weapon = "Fireball";
                    description.Damage = "High";
                    description.Firerate = "Very Low";
                    description.Speed = "Average";
                    description.Life = "Low";
                    description.Secondary = "Inferno";
                    description.Special = "Tower";
                    break;

                case CharacterClass.Priestess:
                    description.ClassName = "PRIESTESS";
                    description.Weapon = "Holy Bolt";
                    description.Damage = "Low";
                    description.Firerate = "Average";
                    description.Speed = "Average";
                    description.Life = "Average";
                    description.Secondary = "Nova";
                    description.Special = "Heal All";
                    break;
            }

            return description;
        }

        /// <summary>
        /// The property is also true when there are no active heroes, because the loop then finds
        /// nobody alive.
        /// </summary>
        public static bool AllPlayersDead
        {
            get
            {
                foreach (Hero player in ActiveHeroes)
                {
                    if (player.State != CreatureState.Dead)
                        return false;
                }
                return true;
            }
        }

       
        /// <summary>
        /// Revives heroes only while at least one is still alive; if everyone is dead, nothing
        /// happens. Each dead hero is revived, given the Shield power-up, and collected so it can
        /// be placed.
        /// </summary>
        public static void RevivePlayers()
        {
            List<Hero> players = new List<Hero>();

            bool livingPlayerFound = false;
            foreach (Hero player in ActiveHeroes)
            {
                if (player.State != CreatureState.Dead)
                {
                    livingPlayerFound = true;
                }
            }

            if (!livingPlayerFound)
            {
                return;
            }
            
            foreach (Hero player in ActiveHeroes)
            {
                if (player.State == CreatureState.Dead)
                {
                    player.Revive();
                    player.TakePowerUp(Loader.PowerUpLoader.GetPowerUpByName("Shield", 1, "",""), true);
                    players.Add(player);
                }
            }

            if (players.Count() > 0)
            {
                // The revived heroes are spread around the playfield center at distance 200. For
                // example, two revived heroes get two positions from
                // GetPositionsAroundCenter(center, 2, 200), matched by list order.
                List<Vector2> positions = Playfield.GetPositionsAroundCenter(Playfield.Center, players.Count(), 200);
                for (int i = 0; i < players.Count(); i++)
                {
                    players[i].Position = positions[i];
                }
            }
        }

        /// <summary>
        /// Every living hero gets the kill added to its own ScoreCounter. Dead heroes get nothing.
        /// </summary>
        public static void KillForAll(CreatureBase killedCreature)
        {
            foreach (Hero player in ActiveHeroes)
            {
                if (player.State != CreatureState.Dead)
                    player.ScoreCounter.AddKill(killedCreature);
            }            
        }
    }
}
