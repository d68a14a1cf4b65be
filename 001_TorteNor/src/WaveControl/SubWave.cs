using Microsoft.Xna.Framework.Content;

namespace TorteNor.WaveControl
{
    /// <summary>
    /// All data of the waves stored in an XML file represents sub waves.
    /// </summary>
    public class SubWave
    {
        public int Id;
        public int TimePoint;
        /// <summary>
        /// Optional fields may be absent from the XML; they then keep their default value, zero or
        /// false.
        /// </summary>
        [ContentSerializerAttribute(Optional = true)]
        public int NextTimePoint;
        [ContentSerializerAttribute(Optional = true)]
        public bool Finished;
        public int Interval;
        [ContentSerializerAttribute(Optional = true)]
        public bool Launched;
        public int Repetitions;
        public int CreatureId;
        public string CreatureName;
        public int CreatureLevel;
        public int Amount;
        public int SpawnChance;
        public PlayfieldLocation SpawnLocation;
        public Distribution SpawnDistribution;
        [ContentSerializerAttribute(Optional = true)]
        public PlayerMultiplicationMode PlayerMultiplicationMode;

        /// <summary>
        /// Clones this sub wave instance.
        /// </summary>
        /// <returns>cloned instance</returns>
        public SubWave Clone()
        {
            // Shallow copy: every field, including the run-state flags Finished and Launched, is
            // taken over unchanged.
            return (SubWave) this.MemberwiseClone();
        }

        /// <summary>
        /// Copies all data from the sub wave given to to this sub wave.
        /// </summary>
        /// <param name="toCopy">data source</param>
        public void CopyDataFrom(SubWave toCopy)
        {
            // Finished and Launched are not copied, so this sub wave keeps its own run state.
            this.Id = toCopy.Id;
            this.TimePoint = toCopy.TimePoint;
            this.NextTimePoint = toCopy.NextTimePoint;
            this.Interval = toCopy.Interval;
            this.Repetitions = toCopy.Repetitions;
            this.CreatureId = toCopy.CreatureId;
            this.CreatureName = toCopy.CreatureName;
            this.CreatureLevel = toCopy.CreatureLevel;
            this.Amount = toCopy.Amount;
            this.SpawnChance = toCopy.SpawnChance;
            this.SpawnLocation = toCopy.SpawnLocation;
            this.SpawnDistribution = toCopy.SpawnDistribution;
            this.PlayerMultiplicationMode = toCopy.PlayerMultiplicationMode;
        }
    }
}
