/*
 * Parses creature definitions from an XML file into a static list of Creature templates and hands
 * them out by id. Initialize starts with an empty list and then loads the bundled data file. Load
 * moves to the Creatures element, and ReadCreatures passes each Creature subtree to ReadCreature.
 * ReadCreature fills one Creature by calling the signature, animation, effect, attribute and
 * lighting readers in sequence on one forward-only reader, so AnimationProfile, EffectProfile and
 * Attributes must appear in that order inside each Creature element. GetCreature returns a stored
 * template itself, while GetCreatureAsPlayer builds a new Hero from one and puts it on the hero
 * team.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlroZa.Creatures;
using Microsoft.Xna.Framework;
using System.Xml;

namespace AlroZa.Loader
{
    /// <summary>
    /// Creates creature instances from creature XML.
    /// </summary>
    static class CreatureLoader
    {
        #region Fields

        /// <summary>
        /// Loaded creature templates. LoadFromFile replaces the whole list rather than adding to
        /// it, and GetCreature hands out these same instances.
        /// </summary>
        private static List<Creature> creatureCollection_;

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the live list, so the setter swaps the list that every lookup in this class
        /// scans.
        /// </summary>
        public static List<Creature> CreatureCollection
        {
            get { return creatureCollection_; }
            set { creatureCollection_ = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the CreatureLoader.
        /// </summary>
        public static void Initialize()
        {
            // The field is non-null before loading, so if loading throws, the list stays empty
            // instead of null.
            creatureCollection_ = new List<Creature>();
            LoadFromFile("Content/Data/creatureData.xml");
        }

        /// <summary>
        /// Loads creatures defined in the XML file.
        /// </summary>
        /// <param name="filename"></param>
        public static void LoadFromFile(string filename)
        {
            // The reader is disposed whether loading finishes or throws. The field is assigned
            // only after Load returns, so a failed parse keeps the previous list.
            using (XmlReader reader = XmlReader.Create(filename))
            {
                creatureCollection_ = Load(reader);
            } 
        }

        /// <summary>
        /// Returns a creature.
        /// </summary>
        /// <param name="id">Id of the creature.</param>
        /// <returns></returns>
        public static Creature GetCreature(int id)
        {
            // This is a linear scan by id. With duplicate ids, the one earliest in the file wins.
            // The caller gets the stored object itself, so changes to it show up for later
            // callers.
            foreach (Creature creature in creatureCollection_)
            {
                if (creature.Id == id)
                {
                    return creature;
                }
            }

            return null;
        }

        /// <summary>
        /// Constructs a creature instance as a Hero instance. Use
        /// it to get a hero object for the player.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Hero GetCreatureAsPlayer(int id)
        {
            Hero creature = null;

            // This is the same first-match scan as GetCreature, but the match is wrapped in a new
            // Hero instead of being returned directly.
            foreach (Creature c in creatureCollection_)
            {
                if (c.Id == id)
                {
                    creature = new Hero(c);
                    break;
                }
            }

            creature.Team = TorteNor.Team.Heroes;

            return creature;
        }

        /// <summary>
        /// Loads all creatures defined in the XML stream.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static List<Creature> Load(XmlReader reader)
        {
            // Skips ahead to the Creatures element and limits reading to its subtree, so content
            // outside it is ignored.
            reader.ReadToFollowing("Creatures");
            return ReadCreatures(reader.ReadSubtree());
        }

        /// <summary>
        /// Reads a list of creatures from the specified XML.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static List<Creature> ReadCreatures(XmlReader reader)
        {
            List<Creature> creatures = new List<Creature>();

            // Each match passes a reader limited to that one Creature element. The search for the
            // next Creature resumes from wherever that creature's reads left the underlying
            // reader.
            while (reader.ReadToFollowing("Creature"))
            {
                ReadCreature(reader.ReadSubtree(), ref creatures);
            }

            return creatures;
        }

        /// <summary>
        /// Reads a creature from the specified XML.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="creatures"></param>
        private static void ReadCreature(XmlReader reader, ref List<Creature> creatures)
        {
            Creature creature = new Creature();

            // Order matters because each reader below only moves forward. ReadSignature must read
            // the Creature element's own attributes before any child element is sought.
            ReadSignature(ref creature, reader);
            ReadAnimationProfile(ref creature, reader);
            ReadEffectProfile(ref creature, reader);
            ReadAttributes(ref creature, reader);

            // Parse lighting data.
            Misc.Lighting.ReadDataFromXML(reader, creature);

            // Every loaded creature starts in Team.None. GetCreatureAsPlayer switches its Hero to
            // Team.Heroes.
            creature.Team = TorteNor.Team.None;

            // Appends to the caller's list, so list order follows file order.
            creatures.Add(creature);
        }

        /// <summary>
        /// Reads an animation profile from the specified XML.
        /// </summary>
        /// <param name="creature"></param>
        /// <param name="reader"></param>
        private static void ReadAnimationProfile(ref Creature creature, XmlReader reader)
        {
            AnimationProfile animProfile = new AnimationProfile();
            // Searches forward from the Creature element. attack, hitFrame, center, idle and
            // walking are required, since parsing a missing value throws; the sprite names are
            // simply null when absent.
            reader.ReadToFollowing("AnimationProfile");

            animProfile.AttackAnimation = short.Parse(reader.GetAttribute("attack"));

            animProfile.HitFrame = byte.Parse(reader.GetAttribute("hitFrame"));
            // center is written as XxY; for example, "16x30" gives Vector2(16, 30).
            string[] center = reader.GetAttribute("center").Split('x');
            animProfile.Center = new Vector2(float.Parse(center[0]),
                                             float.Parse(center[1]));
            animProfile.SpriteName = reader.GetAttribute("spriteName");
            animProfile.SpriteSheet = reader.GetAttribute("spriteSheet");
            animProfile.IdleAnimation = short.Parse(reader.GetAttribute("idle"));
            animProfile.WalkingAnimation = short.Parse(reader.GetAttribute("walking"));

            // spawn is optional, and SpawnAnimation is left untouched when it is absent.
            if (reader.GetAttribute("spawn") != null)
            {
                animProfile.SpawnAnimation = short.Parse(reader.GetAttribute("spawn"));
            }

            if (reader.GetAttribute("special") != null)
            {
                // Any failure parsing either value, including a missing specialFrame or a
                // malformed special, is replaced by one exception naming both attributes.
                try
                {
                    animProfile.SpecialAnimation = short.Parse(reader.GetAttribute("special"));

                    animProfile.SpecialFrame = byte.Parse(
                        reader.GetAttribute("specialFrame"));
                }
                catch
                {
                    throw new Exception("Both special and specialFrame have to be provided.");
                }
            }

            if (reader.GetAttribute("stompFrames") != null)
            {
                // These are comma-separated frame numbers; for example, "3,7" adds bytes 3 and 7
                // to StompFrames. Each value must fit in a byte.
                string[] stompFrameStrings = reader.GetAttribute("stompFrames").Split(',');

                foreach (string frame in stompFrameStrings)
                {
                    animProfile.StompFrames.Add(byte.Parse(frame));
                }
            }

            if (reader.GetAttribute("drawOrder") != null)
            {
                animProfile.DrawOrder = int.Parse(reader.GetAttribute("drawOrder"));
            }
            else
            {
                // Draw order defaults to 1 when the attribute is not given.
                animProfile.DrawOrder = 1;
            }

            // CurrentDrawOrder starts at the configured value.
            animProfile.CurrentDrawOrder = animProfile.DrawOrder;

            creature.AnimationProfile = animProfile;
        }

        /// <summary>
        /// Reads attributes from the specified XML.
        /// </summary>
        /// <param name="creature"></param>
        /// <param name="reader"></param>
        private static void ReadAttributes(ref Creature creature, XmlReader reader)
        {
            TorteNor.Attributes attributes = new TorteNor.Attributes(0);

            // Read basic attributes.
            reader.ReadToFollowing("Attributes");
            // life, speed, turningSpeed, experience and attackRate are required. The float values
            // parse with the invariant culture, so decimals use a dot, as in "1.5".
            attributes.MaxLife = float.Parse(reader.GetAttribute("life"), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            // Creatures start at full life.
            attributes.Life = attributes.MaxLife;
            // mana is optional; without it MaxMana keeps the value from the Attributes(0)
            // constructor.
            if (reader.GetAttribute("mana") != null)
                attributes.MaxMana = float.Parse(reader.GetAttribute("mana"), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            attributes.Speed = float.Parse(reader.GetAttribute("speed"), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            attributes.TurningSpeed = float.Parse(reader.GetAttribute("turningSpeed"), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            attributes.Experience = int.Parse(reader.GetAttribute("experience"));
            attributes.AttackRate = float.Parse(reader.GetAttribute("attackRate"), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            if (reader.GetAttribute("luring") != null)
                attributes.Luring = bool.Parse(reader.GetAttribute("luring"));
            
            creature.BaseAttributes = attributes;            
            creature.Attributes = attributes; // Simply copy from base attributes.

            // The remaining flags and rates are optional; when absent they keep whatever the
            // Attributes(0) constructor gave them.
            if (reader.GetAttribute("flying") != null)
                attributes.Flying = bool.Parse(reader.GetAttribute("flying"));

            if (reader.GetAttribute("trampling") != null)
                attributes.Trampling = bool.Parse(reader.GetAttribute("trampling"));

            if (reader.GetAttribute("lifeRegenerationRate") != null)
                attributes.LifeRegenerationRate = float.Parse(reader.GetAttribute("lifeRegenerationRate"), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

            if (reader.GetAttribute("manaRechargeRate") != null)
                attributes.ManaRechargeRate = float.Parse(reader.GetAttribute("manaRechargeRate"), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
        }

        /// <summary>
        /// Reads an effect profile from the specified XML.
        /// </summary>
        /// <param name="creature"></param>
        /// <param name="reader"></param>
        private static void ReadEffectProfile(ref Creature creature, XmlReader reader)
        {
            EffectProfile effectProfile = new EffectProfile();
            reader.ReadToFollowing("EffectProfile");
            // Each effect name is null when its attribute is absent; nothing here requires any of
            // them.
            effectProfile.DieEffect = reader.GetAttribute("dieEffect");
            effectProfile.HitEffect = reader.GetAttribute("hitEffect");
            effectProfile.SpawnEffect = reader.GetAttribute("spawnEffect");
            creature.EffectProfile = effectProfile;
        }

        /// <summary>
        /// Reads signature data from the specified XML.
        /// </summary>
        /// <param name="creature"></param>
        /// <param name="reader"></param>
        private static void ReadSignature(ref Creature creature, XmlReader reader)
        {
            // On a fresh subtree reader this lands on the Creature element itself, so the
            // attributes below are read from it.
            reader.ReadToFollowing("Creature");
            creature.Id = int.Parse(reader.GetAttribute("id"));
            creature.Name = reader.GetAttribute("name");

            // boundingBox is WxH; for example, "24x32" gives a Rectangle at 0,0 sized 24 by 32.
            // Only the size comes from the file, and the position stays zero.
            string[] boundingBoxParam = reader.GetAttribute("boundingBox").Split('x');
            int bbWidth = int.Parse(boundingBoxParam[0]);
            int bbHeight = int.Parse(boundingBoxParam[1]);
            creature.BoundingBox = new Rectangle(0, 0, bbWidth, bbHeight);

            // Check if we should load a specialized hit box.
            if (reader.GetAttribute("hitBox") != null)
            {
                string[] hitBoxParam = reader.GetAttribute("hitBox").Split('x');
                int hbWidth = int.Parse(hitBoxParam[0]);
                int hbHeight = int.Parse(hitBoxParam[1]);
                creature.HitBox = new Rectangle(0, 0, hbWidth, hbHeight);
            }
            else
            {
                // Without hitBox, the hit box takes the bounding box's size.
                creature.HitBox = creature.BoundingBox;
            }

            // Check if weapon has a special weapon offset.
            string weaponOffset = reader.GetAttribute("weaponOffset");
            if (weaponOffset != null)
            {
                // weaponOffset uses a comma, not x; for example, "4,-2" gives Vector2(4, -2).
                string[] offset = weaponOffset.Split(',');
                creature.WeaponOffset = new Vector2(
                    float.Parse(offset[0]), float.Parse(offset[1]));
            }

            // Equip weapon.
            int weaponID = int.Parse(reader.GetAttribute("weapon"));
            if (weaponID != 0) // 0 = no weapon
            {
                // The weapon from WeaponLoader gets this creature's WeaponOffset and this creature
                // as owner. WeaponOffset keeps its default when weaponOffset is absent.
                creature.EquippedWeapon = WeaponLoader.GetWeapon(weaponID);
                creature.EquippedWeapon.PositionOffset = creature.WeaponOffset;
                creature.EquippedWeapon.Owner = creature;
            }

            // attackPattern is required, and its id is passed on as read. Unlike weapon, 0 gets no
            // special handling here.
            int attackPatternID = int.Parse(reader.GetAttribute("attackPattern"));
            creature.AttackPattern = AttackPatternLoader.GetAttackPattern(attackPatternID);

            string soundSet = reader.GetAttribute("soundSet");
            // A missing or empty soundSet falls back to "standard".
            if (string.IsNullOrEmpty(soundSet))
                soundSet = "standard";
            creature.SoundSet = soundSet;

            string controller = reader.GetAttribute("controller");

            if (controller == null)
                controller = "none";

            // Matching ignores letter case through ToLower, so "PatternBased" selects
            // PatternBased. A name that matches no case leaves DefaultControllerType at its
            // existing value.
            switch(controller.ToLower())
            {
                case "patternbased":
                    creature.DefaultControllerType = Creature.ControllerType.PatternBased;
                break;

                case "directmelee":
                    creature.DefaultControllerType = Creature.ControllerType.DirectMelee;
                break;

                case "sackgoblin":
                    creature.DefaultControllerType = Creature.ControllerType.SackGoblin;
                break;

                case "magetower":
                    creature.DefaultControllerType = Creature.ControllerType.MageTower;
                break;

                case "bomber":
                    creature.DefaultControllerType = Creature.ControllerType.Bomber;
                break;

                case "bat":
                    creature.DefaultControllerType = Creature.ControllerType.Bat;
                break;

                case "batspawner":
                    creature.DefaultControllerType = Creature.ControllerType.BatSpawner;
                break;

                case "ogre":
                    creature.DefaultControllerType = Creature.ControllerType.Ogre;
                break;

                case "decoy":
                    creature.DefaultControllerType = Creature.ControllerType.Decoy;
                break;

                case "overlord":
                    creature.DefaultControllerType = Creature.ControllerType.Overlord;
                    break;

                case "none":
                    creature.DefaultControllerType = Creature.ControllerType.None;
                break;
            }
            if (reader.GetAttribute("drops") != null)
            {
                // drops is a comma-separated list of ids; for example, "5,12" appends 5 and 12 to
                // Drops.
                string[] drops = reader.GetAttribute("drops").Split(',');
                if(drops != null)
                {
                    foreach (string drop in drops)
                        creature.Drops.Add(int.Parse(drop));
                }
            }
            // boss is optional, and bool.Parse accepts true or false in any letter case.
            if(reader.GetAttribute("boss") != null)
                creature.IsBoss = bool.Parse(reader.GetAttribute("boss"));
        }

        #endregion
    }
}
