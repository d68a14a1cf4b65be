/*
 * Keeps a static list of projectile templates read from the Projectiles section of an XML file,
 * and hands out copies of them by id. Initialize must run before GetProjectile, because the list
 * is only created there. Initialize creates a fresh list, while a further LoadFromFile or Load
 * call appends to the existing one. GetProjectile returns a new Projectile built from the
 * template, or null if no template has that id. When ids repeat, the first template loaded wins.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TorteNor;
using MiroDor.Graphics;
using ScreenManagement;

namespace AlroZa.Loader
{
    class ProjectileLoader
    {
        private static List<Projectile> projectiles_;

        public static Projectile GetProjectile(int id)
        {
            // Search projectile in list
            foreach (Projectile projectile in projectiles_)
            {
                if (projectile.Id == id)
                    return new Projectile(projectile);
            }

            return null;
        }

        #region Initialization and Update, Save and Load
        
        public static void Initialize()
        {
            projectiles_ = new List<Projectile>();
            LoadFromFile(@"Content/Data/creatureData.xml"); // @ stands for exact string (which descripes path in this case) 
        }

        public static void LoadFromFile(String filename)
        {
            //Creates XMLReader
            using (XmlReader reader = XmlReader.Create(filename))
            {
                Load(reader);
            }
        }

        public static void Load(XmlReader reader)
        {
            //Reads subtree of whole document
            reader.ReadToFollowing("Projectiles");
            // ReadSubtree confines the following search to the Projectiles element, so Projectile
            // elements elsewhere in the file are not picked up.
            ReadProjectileData(reader.ReadSubtree());
        }

        //Reads subtree of projectile nodes
        private static void ReadProjectileData(XmlReader reader)
        {
            while (reader.ReadToFollowing("Projectile"))
            {
                Projectile projectile = new Projectile();
                // id and animationId are required. If either is missing, short.Parse receives null
                // and throws, which stops the load.
                projectile.Id = short.Parse(reader.GetAttribute("id"));
                projectile.AnimationId = short.Parse(reader.GetAttribute("animationId"));

                // Light
                if (reader.GetAttribute("lightColor") != null)
                {
                    // lightColor holds three comma-separated floats parsed with invariant culture.
                    // For example, "1.0,0.5,0" gives the color (1, 0.5, 0). The lightIntensity
                    // attribute sets Radius, not Intensity, and it must be present whenever
                    // lightColor is. Intensity is always 1.0.
                    string[] lightColor = reader.GetAttribute("lightColor").Split(',');
                    ((ILightSource)projectile).Color = new Microsoft.Xna.Framework.Vector3(
                        float.Parse(lightColor[0], System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                        float.Parse(lightColor[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                        float.Parse(lightColor[2], System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                    
                    ((ILightSource)projectile).Radius = int.Parse(reader.GetAttribute("lightIntensity"));
                    ((ILightSource)projectile).Intensity = 1.0f;
                }

                // LifeTime
                if (reader.GetAttribute("lifeTime") != null)
                {
                    // lifeTime and piercing are optional. When they are absent, the projectile
                    // keeps whatever its constructor set.
                    projectile.LifeTime = int.Parse(reader.GetAttribute("lifeTime"));
                }

                // IsPiercing
                if (reader.GetAttribute("piercing") != null)
                {
                    projectile.IsPiercing = bool.Parse(reader.GetAttribute("piercing"));
                }

                projectiles_.Add(projectile);
            }
        }

        #endregion
    }
}
