/*
 * Keeps a static list of attack patterns read from XML and hands them out by id. Initialize must
 * run first, since it is the only place the list is created; it then loads the creature data file.
 * Load jumps to the AttackPatterns element, and ReadAttackPatternData turns each Pattern element
 * in that subtree into an AttackPattern. The interval, attacks and attackDelay attributes each
 * hold either a single number or a "min-max" range.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiroDor.Graphics;

using TorteNor;

using AlroZa.Loader;
using AlroZa.Creatures;


namespace AlroZa.Loader
{
    /// <summary>
    /// The AttackPatternLoader is responsible to load the attack patterns of the creatures.
    /// </summary>
    class AttackPatternLoader
    {
        // storage for the attack patterns
        static List<AttackPattern> attackPatterns_;

        /// <summary>
        /// Returns the attack pattern with the given id.
        /// </summary>
        /// <param name="id">Attack pattern id</param>
        /// <returns>Attack pattern or null if none was found</returns>
        public static AttackPattern GetAttackPattern(int id)
        {
            // Linear search in load order, so with duplicate ids the first pattern loaded wins.
            foreach (AttackPattern attackPattern in attackPatterns_)
            {
                if (attackPattern.Id == id)
                {
                    return attackPattern;
                }
            }

            return null;
        }

        /// <summary>
        /// Build an attack pattern list from file.
        /// </summary>
        public static void Initialize()
        {
            // A fresh list means a second Initialize drops earlier patterns, while calling
            // LoadFromFile on its own appends to the list.
            attackPatterns_ = new List<AttackPattern>();

            AttackPatternLoader.LoadFromFile("Content/Data/creatureData.xml");
        }

        /// <summary>
        /// Loads a XML file
        /// </summary>
        public static void LoadFromFile(string filename)
        {
            using (XmlReader reader = XmlReader.Create(filename))
            {
                AttackPatternLoader.Load(reader);
            }
        }

        /// <summary>
        /// Loads all attack patterns.
        /// </summary>
        public static void Load(XmlReader reader)
        {
            // ReadSubtree limits reading to the AttackPatterns element, so Pattern elements
            // elsewhere in the file are not picked up.
            reader.ReadToFollowing("AttackPatterns");
            ReadAttackPatternData(reader.ReadSubtree());
        }

        private static void ReadAttackPatternData(XmlReader reader)
        {
            while (reader.ReadToFollowing("Pattern"))
            {
                AttackPattern attackPattern = new AttackPattern();
                // A missing or non-numeric attribute makes int.Parse throw and ends loading, but
                // patterns added before that stay in the list.
                attackPattern.Id = int.Parse(reader.GetAttribute("id"));
                attackPattern.Name = reader.GetAttribute("name");
                
                // "2-5" splits into min 2 and max 5; "3" gives one part, so max keeps the min
                // value of 3.
                string[] rangeInterval = reader.GetAttribute("interval").Split('-');
                attackPattern.IntervalMin = int.Parse(rangeInterval[0]);
                attackPattern.IntervalMax = attackPattern.IntervalMin;
                if (rangeInterval.Length > 1) 
                    attackPattern.IntervalMax = int.Parse(rangeInterval[1]);

                // Same single-value-or-range rule as the interval.
                string[] rangeAttacks = reader.GetAttribute("attacks").Split('-');
                attackPattern.AttacksMin = int.Parse(rangeAttacks[0]);
                attackPattern.AttacksMax = attackPattern.AttacksMin;
                if (rangeAttacks.Length > 1)
                    attackPattern.AttacksMax = int.Parse(rangeAttacks[1]);

                string[] rangeAttackDelay = reader.GetAttribute("attackDelay").Split('-');
                attackPattern.AttackDelayMin = int.Parse(rangeAttackDelay[0]);
                attackPattern.AttackDelayMax = attackPattern.AttackDelayMin;
                if (rangeAttackDelay.Length > 1)
                    attackPattern.AttackDelayMax = int.Parse(rangeAttackDelay[1]);

                // Patterns are added in file order.
                attackPatterns_.Add(attackPattern);
            }
        }
    }
}
