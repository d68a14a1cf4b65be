/*
 * Keeps a static table of weapon templates read from the Weapons element of an XML file and hands
 * out new Weapon objects built from them. Initialize must run before GetWeapon, because iterating
 * a null weapons_ throws. Initialize clears the table before loading the fixed data file, while
 * calling Load or LoadFromFile directly appends. Damage spheres and projectiles are fetched by id
 * from DamageSphereLoader and ProjectileLoader during parsing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AlroZa.Creatures;
using System.Xml;
using MiroDor;
using System.IO;

namespace AlroZa.Loader
{
    class WeaponLoader
    {
        private static List<Weapon> weapons_;

        public static Weapon GetWeapon(int id)
        {
            foreach (Weapon w in weapons_)
            {
                if (w.Id == id)
                {
                    // The first weapon with a matching id wins, and the caller gets a new Weapon
                    // constructed from it rather than the stored template; an unknown id yields
                    // null.
                    return new Weapon(w);
                }
            }
            return null;
        }

        public static void Initialize()
        {
            weapons_ = new List<Weapon>();    
            LoadFromFile("Content/Data/creatureData.xml");

        }

        public static void LoadFromFile(string filename)
        {
            using (XmlReader reader = XmlReader.Create(filename))
            {
                Load(reader);
            }
        }

        public static void Load(XmlReader reader)
        {
            reader.ReadToFollowing("Weapons");
            // ReadSubtree confines the search to the Weapons element, so Weapon elements elsewhere
            // in the file are not read.
            ReadWeaponData(reader.ReadSubtree());
        }

        private static void ReadWeaponData(XmlReader reader)
        {
            while (reader.ReadToFollowing("Weapon"))
            {
                Weapon w = new Weapon();

                // Each attribute read with Parse is required: a missing one gives null, the parse
                // throws, and the load ends; only piercing is optional.
                int damageSphereId = int.Parse(reader.GetAttribute("damageSphere"));
                w.DamageSphere = DamageSphereLoader.GetDamageSphere(damageSphereId);
                w.BaseDamage = short.Parse(reader.GetAttribute("damage"));
                // The sphere is fetched first so the weapon's base damage can be written onto it.
                w.DamageSphere.Damage = w.BaseDamage;
                
                w.Id = short.Parse(reader.GetAttribute("id"));
                w.Name = reader.GetAttribute("name");

                string type = reader.GetAttribute("type");
                switch (type)
                {
                    case "Ranged":
                        w.Type = WeaponType.Ranged;
                        break;
                    case "Melee":
                        w.Type = WeaponType.Melee;
                        break;
                }

                if (w.Type == WeaponType.Ranged)
                {
                    int id = int.Parse(reader.GetAttribute("projectile"));

                    w.BaseProjectile = ProjectileLoader.GetProjectile(id);
                    w.Directions = byte.Parse(reader.GetAttribute("directions"));
                    w.ProjectileCount = byte.Parse(reader.GetAttribute("projectileCount"));
                    // The invariant culture makes "1.5" parse the same whatever the machine's
                    // locale.
                    w.ProjectileSpreadAngle = float.Parse(reader.GetAttribute("spreadAngle"), NumberFormatInfo.InvariantInfo);
                    w.ProjectileVelocity = byte.Parse(reader.GetAttribute("velocity"));

                    if (reader.GetAttribute("piercing") != null)
                        w.ProjectilePiercing = bool.Parse(reader.GetAttribute("piercing"));
                }
                else if (w.Type == WeaponType.Melee)
                {
                    w.Reach = short.Parse(reader.GetAttribute("reach"));
                }

                weapons_.Add(w);    
            }

        }
    }
}
