/*
 * Loads damage sphere definitions from the creature data XML into a static list and hands out
 * copies by id. Initialize must run first, because it creates the list and reads
 * Content/Data/creatureData.xml. Load moves to the first DamageSpheres element and passes its
 * subtree to ReadDamageSpheres, which builds one DamageSphere per child element from its
 * attributes. GetDamageSphere returns a new DamageSphere built from the stored one rather than the
 * stored instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TorteNor;

namespace AlroZa.Loader
{
    class DamageSphereLoader
    {
        //**************************************************************************************
        #region Fields

        //List of available damage spheres
        private static List<DamageSphere> damageSpheres_;

        #endregion

        //**************************************************************************************
        #region Public methods

        /// <summary>
        /// Gets a damage sphere with spcified Id
        /// </summary>
        public static DamageSphere GetDamageSphere(int id)
        {
            // Linear search, so with duplicate ids the first loaded definition wins; before
            // Initialize the list is null and the loop throws.
            foreach (DamageSphere damageSphere in damageSpheres_)
            {
                if (damageSphere.Id == id)
                {
                    return new DamageSphere(damageSphere);
                }
            }

            // An unknown id yields null rather than an exception.
            return null;
        }

        public static void Initialize()
        {
            // Calling Initialize again replaces the list, dropping earlier definitions before
            // reloading.
            damageSpheres_ = new List<DamageSphere>();

            LoadFromFile("Content/Data/creatureData.xml");
        }

        public static void LoadFromFile(string filename)
        {
            XmlReader reader;

            // The using block disposes the reader even if parsing throws.
            using (reader = XmlReader.Create(filename))
            {
                Load(reader);
            }
        }

        /// <summary>
        /// Loaded spheres are appended to the existing list, which Load never clears.
        /// </summary>
        public static void Load(XmlReader reader)
        {
            //Search for damagespheres
            reader.ReadToFollowing("DamageSpheres");
            //Load damageSpheres
            ReadDamageSpheres(reader.ReadSubtree());
        }
        #endregion

        //**************************************************************************************
        #region Private methods

        private static void ReadDamageSpheres(XmlReader reader)
        {
            // Finds each DamageSphere element within the subtree; the subtree reader stops at the
            // end of the DamageSpheres element.
            while (reader.ReadToFollowing("DamageSphere"))
            {
                DamageSphere damageSphere = new DamageSphere();

                //Set attributes
                damageSphere.Aimed = Boolean.Parse(reader.GetAttribute("aimed"));
                // A missing aimed, animationId, id or damageRadius attribute makes Parse throw
                // because GetAttribute returns null; numeric values outside the Int16 range throw
                // too.
                damageSphere.AnimationId = Int16.Parse(reader.GetAttribute("animationId"));
                // A missing or unrecognised damageAttenuation value matches no case, leaving
                // whatever value the new DamageSphere started with.
                switch (reader.GetAttribute("damageAttenuation"))
                {
                    case "none":
                        damageSphere.DamageAttenuation = AttenuationType.None;
                        break;
                    case "squareRoot":
                        damageSphere.DamageAttenuation = AttenuationType.SquareRoot;
                        break;
                    case "linear":
                        damageSphere.DamageAttenuation = AttenuationType.Linear;
                        break;
                    case "squared":
                        damageSphere.DamageAttenuation = AttenuationType.Squared;
                        break;
                    case "cubic":
                        damageSphere.DamageAttenuation = AttenuationType.Cubic;
                        break;
                }
                damageSphere.Id = Int16.Parse(reader.GetAttribute("id"));
                damageSphere.Radius = Int16.Parse(reader.GetAttribute("damageRadius"));

                //Check if effectlist was specified
                if (reader.GetAttribute("effect") != null)
                {
                    // Effects is only replaced when the attribute exists. The comma list is not
                    // trimmed, so "burn, slow" yields "burn" and " slow", and an empty attribute
                    // yields one empty entry.
                    damageSphere.Effects = new List<string>();
                    //parse effects
                    string[] effects = reader.GetAttribute("effect").Split(',');

                    //add effects to list
                    foreach (string effect in effects)
                        damageSphere.Effects.Add(effect);
                }

                //Store loaded damageSpecial
                damageSpheres_.Add(damageSphere);
            }
        }

        #endregion
    }
}
