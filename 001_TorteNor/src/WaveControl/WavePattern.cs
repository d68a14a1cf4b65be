/*
 * Holds a named, ordered list of waves loaded through the XNA content pipeline. The pipeline reads
 * the list from a Waves element with one Wave item per entry, and Name may be missing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace TorteNor.WaveControl
{
    /// <summary>
    /// This class contains a set of waves.
    /// </summary>
    public class WavePattern
    {
        private List<Wave> waves_ = new List<Wave>();

        [ContentSerializer(ElementName = "Waves", CollectionItemName = "Wave")]
        public List<Wave> Waves
        {
            get
            {
                return waves_;
            }
            set
            {
                waves_ = value;
            }
        }

        [ContentSerializer(Optional = true)]
        public string Name { get; set; }
    }
}
