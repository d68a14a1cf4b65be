/*
 * Loads power-up definitions from an XML file into two static lists and hands out new copies of
 * them on request. Each Powerup element becomes one signature holding the shared settings, and
 * each Level inside it becomes a further entry that starts as a copy of that signature and is then
 * filled with that level's attribute values. Initialize must run before any lookup, because it
 * creates both lists and then loads the fixed content file. Every getter returns a new object
 * built with the copy constructor, keeping the MagneticPowerUp subtype where present, rather than
 * the list entry itself.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using TorteNor;
using AlroZa.Loader;
using Microsoft.Xna.Framework;
using MiroDor;
using MiroDor.Graphics;
using AlroZa;
using System.Linq;

namespace AlroZa.Loader
{
    /// <summary>
    /// Loader der AlroZa PowerUps.
    /// </summary>
    static class PowerUpLoader
    {
        /// <summary>
        /// One entry per Powerup element, without level values; null until Initialize runs.
        /// </summary>
        private static List<PowerUp> powerUpSignatures_;
        /// <summary>
        /// One entry per Level element across all power-ups; this is the list GetPowerUpByName
        /// searches.
        /// </summary>
        private static List<PowerUp> powerUps_;

        /// <summary>
        /// Eigenschaft, welche die vordefinierten
        /// Powerups enthält.
        /// </summary>
        public static List<PowerUp> PowerUpSignatures
        {
            // Returns the list object itself, not a copy as the Get methods do, so changes made
            // through it affect later lookups.
            get { return powerUpSignatures_; }
        }

        #region Methoden

        /// <summary>
        /// Initialisiert die Liste von PowerUps.
        /// </summary>
        public static void Initialize()
        {
            // Replacing the lists discards anything loaded before; calling Load or LoadFromFile on
            // its own appends instead.
            powerUps_ = new List<PowerUp>();
            powerUpSignatures_ = new List<PowerUp>();
            LoadFromFile("Content/Data/PowerUps.xml");
        }

        /// <summary>
        /// Gibt das PowerUp mit den gesuchten
        /// Attributen wieder, falls es existiert.
        /// </summary>
        /// <param name="name">Name des PowerUps.</param>
        /// <param name="level">Level des PowerUps</param>
        /// <param name="className">Character-Klasse für die der Powerup gesucht wird.</param>
        /// <param name="weaponName">Waffe für die der Powerup gesucht wird.</param>
        /// <returns>Powerup falls eins mit den gesuchten Attributen existiert,
        /// ansonsten null.</returns>
        public static PowerUp GetPowerUpByName(string name, int level, string className, string weaponName)
        {
            bool classMatch;
            bool weaponMatch;
            MagneticPowerUp magneticPowerUp;

            foreach (PowerUp p in powerUps_)
            {
                // The first entry in file order that matches name, level and target wins.
                if (p.Name == name && p.Level == level)
                {
                    // A class match needs a character-affecting target and a ClassTarget that is
                    // null, "all" in any casing, or exactly className; "Mage" does not match
                    // "mage".
                    classMatch = (p.Target == PowerUpTarget.Character ||
                        p.Target == PowerUpTarget.Both) && (p.ClassTarget == null || p.ClassTarget.ToLower() == "all" || p.ClassTarget == className);

                    // Same rule for weapons: the target must affect weapons and WeaponTarget must
                    // be null, "all", or exactly weaponName.
                    weaponMatch = (p.Target == PowerUpTarget.Weapon ||
                        p.Target == PowerUpTarget.Both) && (p.WeaponTarget == null || p.WeaponTarget.ToLower() == "all" || p.WeaponTarget == weaponName);

                    // Either match is enough, so a Both power-up whose class fits is returned even
                    // if the weapon differs.
                    if (classMatch || weaponMatch)
                    {
                        magneticPowerUp = p as MagneticPowerUp;
                        if (magneticPowerUp == null) return new PowerUp(p);
                        return new MagneticPowerUp(magneticPowerUp);   
                    }
                }
            }
            // Also reached when the name exists but not at the requested level.
            return null;
        }

        /// <summary>
        /// Gibt die geladene Signatur zu einer ID wieder.
        /// </summary>
        /// <param name="id">ID der Signatur.</param>
        /// <returns>Signatur falls gefunden, sonst null.</returns>
        public static PowerUp GetSignature(int id)
        {
            MagneticPowerUp magneticPowerUp;
            foreach (PowerUp p in powerUpSignatures_)
            {
                // Ids are not checked for uniqueness when loading, so the first signature with
                // this id is returned.
                if (p.Id == id)
                {
                    magneticPowerUp = p as MagneticPowerUp;
                    if (magneticPowerUp == null) return new PowerUp(p);
                    return new MagneticPowerUp(magneticPowerUp);
                }
            }
            return null;
        }

        /// <summary>
        /// Gibt ein zufällliges PowerUp zurück.
        /// </summary>
        /// <returns>zufälliggegriffenes PowerUp.</returns>
        public static PowerUp GetRandomSignature()
        {
            return GetRandomSignature(powerUpSignatures_);
        }

        /// <summary>
        /// Gibt ein zufälliges Powerup aus einer Liste aus möglichen Ids wieder.
        /// </summary>
        /// <param name="candidateIds">Mögliche Ids, die dafür zur Auswahl stehen.</param>
        /// <returns>Powerup, dessen Id in der Liste steht.</returns>
        public static PowerUp GetRandomSignature(List<int> candidateIds)
        {
            // Null means no restriction, while an empty list leaves no candidates and yields null.
            if (candidateIds == null)
                return GetRandomSignature(powerUpSignatures_);
            else
            {
                List<PowerUp> candidates = new List<PowerUp>();
                foreach (PowerUp p in powerUpSignatures_)
                {
                    // Ids without a loaded signature are skipped, and an id listed twice does not
                    // make its power-up more likely.
                    if (candidateIds.Contains(p.Id))
                        candidates.Add(p);
                }
                return GetRandomSignature(candidates);
            }
        }

        /// <summary>
        /// Gibt ein zufälliges Powerup aus einer Liste an möglichen Powerups wieder.
        /// </summary>
        /// <param name="candidates">Mögliche Powerups, die als Ergebnis in Frage kommen.</param>
        /// <returns>Powerup, dass gefunden wird.</returns>
        public static PowerUp GetRandomSignature(List<PowerUp> candidates)
        {
            // Guards the index below; a null list is not handled here.
            if (candidates.Count == 0) return null;
            // 0 and Count - 1 are the first and last valid indices into candidates.
            int i = BpRandom.GetRandomInteger(0, candidates.Count() - 1);
            MagneticPowerUp magneticPowerUp = candidates[i] as MagneticPowerUp;
            if (magneticPowerUp == null) return new PowerUp(candidates[i]);
            return new MagneticPowerUp(magneticPowerUp);
        }

        /// <summary>
        /// Lädt die PowerUps aus der angegebenen XML-Datei.
        /// </summary>
        /// <param name="filename">Dateiname der XML-Datei.</param>
        public static void LoadFromFile(string filename)
        {
            // The using block disposes the reader even when parsing throws partway.
            using (XmlReader reader = XmlReader.Create(filename))
            {
                Load(reader);
            }
        }

        /// <summary>
        /// Lädt die PowerUps anhand des übergebenen XmlReaders.
        /// </summary>
        /// <param name="reader">XmlReader am Anfang des "powerups"-Elements</param>
        public static void Load(XmlReader reader)
        {
            PowerUp powerUpSignature;
            // ReadToFollowing searches forward through the whole document, so Powerup elements are
            // found at any depth.
            while (reader.ReadToFollowing("Powerup"))
            {
                ReadSignature(out powerUpSignature, reader);
                // The signature is stored before its levels are read, so it exists even if the
                // file declares no Level for it.
                powerUpSignatures_.Add(powerUpSignature);
                // The subtree reader confines ReadLevels to this Powerup's descendants, so Level
                // elements of the next power-up are not attached to this one.
                ReadLevels(powerUpSignature, reader.ReadSubtree());
            }
        }

        private static void ReadLevels(PowerUp powerUpSignature, XmlReader reader)
        {
            PowerUp powerUp;
            while (reader.ReadToFollowing("Level"))
            {
                // Each level starts as a copy of its signature, so id, name, target, type,
                // modifier, animation and light settings carry over.
                powerUp = powerUpSignature is MagneticPowerUp ? new MagneticPowerUp((MagneticPowerUp)powerUpSignature) : new PowerUp(powerUpSignature);
                // Byte.Parse requires an id from 0 to 255; a missing id attribute throws.
                powerUp.Level = Byte.Parse(reader.GetAttribute("id"));
                ReadAttributes(ref powerUp, reader.ReadSubtree());
                powerUps_.Add(powerUp);
            }
        }

        private static void ReadAttributes(ref PowerUp powerUp, XmlReader reader)
        {
            string attributeName = string.Empty;

            //Attribute werden nur ausgewertet, falls vorhanden.
            if (powerUp.Modifier == Modifier.Add)
                powerUp.Attributes = new Attributes(0);

            // Multiply starts from 1 rather than the 0 used for add, the neutral value for each
            // modifier, so fields the level leaves out stay neutral.
            if (powerUp.Modifier == Modifier.Multiply)
            {
                powerUp.Attributes = new Attributes(1);
                powerUp.WeaponDamage = 1;
                powerUp.WeaponProjectiles = 1;
                powerUp.WeaponDirections = 1;
            }

            //Attributes auslesen
            while (reader.Read())
            {
                // Only element nodes are handled; text nodes are read explicitly below and
                // otherwise skipped.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // The name is kept here because the following Read moves the reader off the
                    // element.
                    attributeName = reader.Name;
                    // Moves from the element to its text node, whose Value the cases below parse.
                    // Flag elements such as piercing count by their presence alone and have no text.
                    if (!reader.IsEmptyElement) reader.Read();
                    // Tag names are compared case-insensitively, and unknown tags are ignored.
                    switch (attributeName.ToLower())
                    {
                        case "firerate":
                            // Float values use the invariant culture, so "0.5" parses the same on
                            // any system locale, while the int parses below use the current
                            // culture.
                            powerUp.Attributes.AttackRate = float.Parse(reader.Value, CultureInfo.InvariantCulture.NumberFormat);
                            break;
                        case "maxlife":
                            powerUp.Attributes.MaxLife = int.Parse(reader.Value);
                            break;
                        case "life":
                            powerUp.Attributes.Life = int.Parse(reader.Value);
                            break;
                        case "liferegenerationrate":
                            powerUp.Attributes.LifeRegenerationRate = float.Parse(reader.Value, CultureInfo.InvariantCulture.NumberFormat);
                            break;
                        case "mana":
                            powerUp.Attributes.Mana = int.Parse(reader.Value);
                            break;
                        case "manarechargerate":
                            powerUp.Attributes.ManaRechargeRate = float.Parse(reader.Value, CultureInfo.InvariantCulture.NumberFormat);
                            break;
                        case "speed":
                            powerUp.Attributes.Speed = float.Parse(reader.Value, CultureInfo.InvariantCulture.NumberFormat);
                            break;
                        case "turningspeed":
                            powerUp.Attributes.TurningSpeed = float.Parse(reader.Value, CultureInfo.InvariantCulture.NumberFormat);
                            break;
                        case "projectiles":
                            // Projectiles and directions must fit a byte, 0 to 255.
                            powerUp.WeaponProjectiles = Byte.Parse(reader.Value);
                            break;
                        case "damage":
                            // Damage must fit a 16-bit signed value, -32768 to 32767.
                            powerUp.WeaponDamage = Int16.Parse(reader.Value);
                            break;
                        case "directions":
                            powerUp.WeaponDirections = Byte.Parse(reader.Value);
                            break;
                        // Flags are switched on by the element's presence alone; any text inside
                        // is ignored, and no tag here turns a flag off.
                        case "piercing":
                            powerUp.WeaponPiercing = true;
                            break;
                        case "invincibility":
                            powerUp.Invincibility = true;
                            break;
                        case "powerbomb":
                            powerUp.PowerBomb = true;
                            break;
                        case "novabomb":
                            powerUp.NovaBomb = true;
                            break;
                        case "starfire":
                            powerUp.Starfire = true;
                            break;
                        case "galaxyfire":
                            powerUp.Galaxyfire = true;
                            break;
                        case "points":
                            {
                                // Points must fit a 16-bit signed value as well.
                                powerUp.Points = Int16.Parse(reader.Value);
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the attributes of the Powerup element the reader is positioned on.
        /// </summary>
        private static void ReadSignature(out PowerUp powerUp, XmlReader reader)
        {
            powerUp = new PowerUp();
            // Boolean.Parse accepts "true" or "false" in any casing and throws on anything else; a
            // missing magnetic attribute keeps the plain PowerUp.
            if (reader.GetAttribute("magnetic") != null && Boolean.Parse(reader.GetAttribute("magnetic")) == true)
            {
                powerUp = new MagneticPowerUp();
            }

            // The id attribute is required; a missing or non-numeric value throws.
            powerUp.Id = Int32.Parse(reader.GetAttribute("id"));
            powerUp.Name = reader.GetAttribute("name");

            //Zielobjekt
            string pu_target = reader.GetAttribute("target");
            // A missing target attribute throws here, and an unrecognised value leaves Target as
            // the constructor set it.
            if (pu_target.ToLower() == "character")
                powerUp.Target = PowerUpTarget.Character;
            else if (pu_target.ToLower() == "weapon")
                powerUp.Target = PowerUpTarget.Weapon;
            else if (pu_target.ToLower() == "both")
                powerUp.Target = PowerUpTarget.Both;

            // Class and weapon restrictions are read only for the sides the target affects, so
            // targetWeapon is ignored on a character-only power-up.
            if (powerUp.Target == PowerUpTarget.Character || powerUp.Target == PowerUpTarget.Both)
                powerUp.ClassTarget = reader.GetAttribute("targetClass");
            if (powerUp.Target == PowerUpTarget.Weapon || powerUp.Target == PowerUpTarget.Both)
                powerUp.WeaponTarget = reader.GetAttribute("targetWeapon");

            //Typ und Modifier
            string type = reader.GetAttribute("type");
            // Type is matched case-insensitively and is required, since ToLower on a missing value
            // throws; unknown values leave Type unchanged.
            switch (type.ToLower())
            {
                case "upgrade":
                    powerUp.Type = PowerUpType.Upgrade;
                    break;
                case "booster":
                    powerUp.Type = PowerUpType.Booster;
                    break;
                case "autobooster":
                    powerUp.Type = PowerUpType.AutoBooster;
                    break;
                case "consumable":
                    powerUp.Type = PowerUpType.Consumable;
                    break;
            }

            string modifier = reader.GetAttribute("modifier");
            // Unlike type, modifier is compared case-sensitively, so "Add" leaves Modifier
            // unchanged and ReadAttributes then creates no fresh Attributes for it.
            if (modifier == "add")
                powerUp.Modifier = Modifier.Add;
            else if (modifier == "multiply")
                powerUp.Modifier = Modifier.Multiply;

            //Dauer
            int duration = 0;
            // Duration is optional and defaults to 0.
            if (reader.GetAttribute("duration") != null)
                duration = Int32.Parse(reader.GetAttribute("duration"));

            powerUp.Duration = duration;

            //Animation
            int animationId = Int32.Parse(reader.GetAttribute("animationId"));
            // The animation is copied from the model loaded for animationId, which must be loaded
            // before this point.
            powerUp.Animation.CloneFrom(AnimationLoader.GetAnimationModel(animationId));

            //Lichtquelle Eigenschaften setzen.
            string color = reader.GetAttribute("color");
            // Color is expected as "r,g,b", for example "1,0.5,0" giving Vector3(1, 0.5, 0); fewer
            // than three parts throws and extra parts are ignored.
            var s = color.Split(',');
            float r = 0, g = 0, b = 0;
            r = float.Parse(s[0], CultureInfo.InvariantCulture.NumberFormat);
            g = float.Parse(s[1], CultureInfo.InvariantCulture.NumberFormat);
            b = float.Parse(s[2], CultureInfo.InvariantCulture.NumberFormat);
            ((ILightSource)powerUp).Color = new Vector3(r, g, b);
            ((ILightSource)powerUp).MaxRadius = Int32.Parse(reader.GetAttribute("intensity"));
            ((ILightSource)powerUp).Radius = 0;
            // Every signature gets the same lifetime from Constants, and level copies inherit it.
            powerUp.LifeTime = Constants.PowerUpLifeTime;

            //Sound
            if (reader.GetAttribute("sound") != null)
            {
                // Sound is optional and stays as constructed when the attribute is absent.
                powerUp.Sound = reader.GetAttribute("sound");
            }
        }

        #endregion
    }
}
