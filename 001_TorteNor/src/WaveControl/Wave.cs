using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace TorteNor.WaveControl
{
    /// <summary>
    /// Holds a wave's subwaves and tracks how many creatures are still to come. CreatureCount and
    /// RemainingCreatures are only valid after Initialize.
    /// </summary>
    public class Wave
    {
        #region Properties

        public int Id { get; set; }

        [ContentSerializerAttribute(ElementName = "MinimalDuration", Optional = true)]
        public int MinimalDuration { get; set; }

        private int creatureCount_ = 0;
        public int CreatureCount
        {
            get { return creatureCount_; }
        }

        private int remainingCreatures_ = 0;
        public int RemainingCreatures
        {
            get { return remainingCreatures_; }
        }

        private List<SubWave> subWaves_ = new List<SubWave>();
        [ContentSerializerAttribute(ElementName = "SubWaves", CollectionItemName="SubWave")]
        public List<SubWave> SubWaves
        {
            get { return subWaves_; }
        }
        #endregion

        /// <summary>
        /// Erzeugt ein neues Segment und fügt es zur Welle hinzu
        /// </summary>
        public void AddSubWave()
        {
            SubWave subWave = new SubWave();
            // The Id is the list position before adding, so Ids run 0, 1, 2… as long as subwaves
            // are only added here.
            subWave.Id = subWaves_.Count;
            subWave.CreatureId = 1;
            subWave.CreatureLevel = 1;
            subWave.Amount = 1;
            subWaves_.Add(subWave);
            Initialize();
            // The duration already includes the new subwave, which is placed at the end of the
            // wave's current span.
            subWave.TimePoint = (int)GetDuration().TotalSeconds;
            Initialize();
        }

        /// <summary>
        /// Berechnet die Dauer der Welle
        /// </summary>
        public TimeSpan GetDuration()
        {
            int duration = 0;
            foreach (SubWave subWave in subWaves_)
            {
                // A subwave ends at its last repetition. TimePoint 10, Interval 5 and Repetitions
                // 3 end at 25 seconds. An empty wave lasts zero.
                duration = Math.Max(subWave.TimePoint + subWave.Interval * subWave.Repetitions, duration);
            }
            return new TimeSpan(0, 0, duration);
        }

        /// <summary>
        /// Liefert eine Liste aller Kreaturen-Ids zurück, die in den Subwaves der Welle vorkommen
        /// Doppelte Ids sind nicht enthalten.
        /// </summary>
        public List<int> GetAppearingCreatureIds()
        {
            // Ids keep the order in which they first appear.
            List<int> CreatureIds = new List<int>();

            foreach (SubWave s in subWaves_)
            {
                int creatureId = s.CreatureId;

                if (!CreatureIds.Contains(creatureId))
                {
                    CreatureIds.Add(creatureId);
                }
            }
            return CreatureIds;
        }

        /// <summary>
        /// Verschiebt alle offenen SubWaves um die gegebene Anzahl an Sekunden nach hinten
        /// </summary>
        public void PostponeAllSubWaves(int seconds)
        {
            foreach (SubWave sw in subWaves_)
            {
                // Finished subwaves keep their TimePoint. A negative value moves open ones
                // earlier.
                if (!sw.Finished)
                {
                    sw.TimePoint += seconds;
                }
            }
        }

        /// <summary>
        /// Verschiebt alle SubWaves nach einem gegebenen Zeitpunkt um die gegebene Anzahl an Sekunden nach hinten
        /// </summary>
        public void ShiftSubWaves(int fromTimepoint, int seconds)
        {
            foreach (SubWave sw in subWaves_)
            {
                // The boundary is inclusive, so a subwave starting exactly at fromTimepoint moves
                // too.
                if (sw.TimePoint >= fromTimepoint && !sw.Finished)
                {
                    sw.TimePoint += seconds;
                }
            }
        }


        public void SortSubWaves()
        {
            subWaves_.Sort(
                delegate
                (SubWave s1, SubWave s2)
                {
                    // Four-digit padding keeps string order equal to time and Id order only for
                    // timepoints and Ids 0 to 9999.
                    String time1 = s1.TimePoint.ToString("0000");
                    String time2 = s2.TimePoint.ToString("0000");

                    String index1 = time1 + s1.Id.ToString("0000");
                    String index2 = time2 + s2.Id.ToString("0000");

                    return index1.CompareTo(index2);
                }
            );
        }

        /// <summary>
        /// Initialisiert die Welle indem unverrückbare Daten wie die Gesamtmenge der Zombies berechnet wird.
        /// </summary>
        public void Initialize()
        {
            int duration = 0;
            int creatureNr = 0;
            int roundDur = 0;

            foreach (SubWave subWave in subWaves_)
            {
                roundDur = subWave.TimePoint + subWave.Interval + subWave.Repetitions;
                // Each subwave launches once plus once per repetition. Amount 4 with Repetitions 2
                // gives 12 creatures.
                creatureNr = creatureNr + (subWave.Amount * (subWave.Repetitions + 1));

                if (roundDur > duration)
                {
                    duration = roundDur;
                }
            }

            creatureCount_ = creatureNr;
            // Resets progress, so calling this mid-mission restores the full count.
            remainingCreatures_ = creatureCount_;
        }

        /// <summary>
        /// Ermittelt die zu startenden SubWaves eines bestimmten Zeitpunkts
        /// </summary>
        public List<SubWave> GetDueSubWaves(int timepoint)
        {
            List<SubWave> result = new List<SubWave>();

            foreach (SubWave subWave in subWaves_)
            {
                if (!subWave.Finished)
                {
                    // Overdue subwaves are still returned, so a missed tick does not lose them
                    // until they are finished.
                    if (subWave.TimePoint <= timepoint)
                    {
                        result.Add(subWave);
                    }
                    else
                    {
                        // Wiederholungen überprüfen
                        for (int i = 0; i < subWave.Repetitions; i++)
                        {
                            if (subWave.TimePoint + subWave.Interval * subWave.Repetitions == timepoint)
                            {
                                result.Add(subWave);
                            }
                        }

                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Wird aufgerufen um SubWaves abzuschließen (bei Iteration über Wellenverlauf während einer Mission/Vorführung)
        /// </summary>
        public void FinishSubWaves(List<SubWave> result, bool remember)
        {
            foreach (SubWave subWave in result)
            {
                // Zombies zählen
                remainingCreatures_ -= subWave.Amount;

                // Without remember, only the count drops and the subwave stays due for the next
                // call.
                if (remember)
                {
                    subWave.Launched = true;
                    // Repetitions R gives R+1 launches before Finished is set, matching the count
                    // in Initialize.
                    subWave.Repetitions--;
                    subWave.TimePoint += subWave.Interval;

                    if (subWave.Repetitions < 0)
                    {
                        subWave.Finished = true;
                    }
                }

            }
        }

        public Wave Clone()
        {
            // Counts are not copied, so the clone reports zero until Initialize.
            Wave clone = new Wave();
            clone.Id = Id;
            clone.MinimalDuration = MinimalDuration;

            foreach (SubWave subWave in SubWaves)
            {
                clone.SubWaves.Add(subWave.Clone());
            }

            return clone;
        }
    }
}
