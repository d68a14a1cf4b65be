using System.Collections.Generic;
using System.Xml;

namespace AlroZa.Loader
{
    /// <summary>
    /// this is a game-specific factory for particle effects
    /// </summary>
    internal class EffectLoader
    {
        /// <summary>
        /// Static and never cleared, so loading the same data a second time throws on the already
        /// present ids.
        /// </summary>
        private static Dictionary<int, string> particleEffects_ = new Dictionary<int, string>();

        /// <summary>
        /// returns the name of the effect-system corresponding to the specified id.
        /// If no system is found under the specified id, null is returned.
        /// </summary>
        /// <param name="id">the particle effect system id</param>
        public static string GetSystemName(int id)
        {
            // A missing id and an id whose effectSettings attribute was absent both give null.
            foreach (KeyValuePair<int, string> kvp in particleEffects_)
            {
                if (kvp.Key == id)
                {
                    return kvp.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// Initializes the Game Data
        /// </summary>
        public static void Initialize()
        {            
            // The path is relative to the process working directory, not to the content root.
            LoadFromFile("Content/Data/creatureData.xml");            
        }
        /// <summary>
        /// Loads game data from the specified file
        /// </summary>
        /// <param name="filename">a string that designates a valid filename that is the kind of type that can be processed by the XmlReader class</param>
        public static void LoadFromFile(string filename)
        {                        
            using (XmlReader reader = XmlReader.Create(filename))
            {                
                Load(reader);
            }
        }
        
        /// <summary>
        /// Loads game data from a the specified XmlReader instance
        /// </summary>
        /// <param name="reader">a valid XmlReader instance</param>
        public static void Load(XmlReader reader)
        {
           
            // Reading is confined to the subtree of the first ParticleEffects element, so
            // ParticleEffect elements outside it are ignored. If there is no such element, the
            // reader is left off any element and ReadSubtree throws.
            reader.ReadToFollowing("ParticleEffects");
            ReadParticleEffectData(reader.ReadSubtree());
        }
                
        /// <summary>
        /// Reads Particle Effect Data from the specified XmlReader instance
        /// </summary>
        /// <param name="reader">a valid XmlReader instance</param>
        private static void ReadParticleEffectData(XmlReader reader)
        {
            
            while (reader.ReadToFollowing("ParticleEffect"))
            {
                // A missing or non-numeric id throws, and so does an id already in the dictionary.
                int id = int.Parse(reader.GetAttribute("id"));
                string effectSettings = reader.GetAttribute("effectSettings");
                particleEffects_.Add(id, effectSettings);
            }
            
        }
                
    }
}
