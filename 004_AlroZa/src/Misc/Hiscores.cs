/*
 * Keeps a ten-place score table ordered from highest to lowest. Initialize fills it with default
 * entries, IsHiscore tells whether a score would enter it, and InsertScore writes the score into
 * place and pushes lower entries down. Both checks look for the first strictly lower entry, so the
 * table only stays ordered if Initialize runs first or the entries already descend.
 */
using System;
using System.Linq;

namespace AlroZa.Misc
{
    public class Hiscores
    {
        public string ListName { get; set; }
        public HiscoreEntry[] Entries = new HiscoreEntry[10];
        public void Initialize(string listName)
        {
            ListName = listName;

            // Defaults descend by 1000 in score and by one in wave, from 10000 at index 0 to 1000
            // at index 9.
            Entries[0].PlayerName = "Aldric";
            Entries[0].Score = 10000;
            Entries[0].Wave = 10;
            Entries[0].ClassName = "Gunner";
            
            Entries[1].PlayerName = "Brenna";
            Entries[1].Score = 9000;
            Entries[1].Wave = 9;
            Entries[1].ClassName = "Rogue";

            Entries[2].PlayerName = "Corwin";
            Entries[2].Score = 8000;
            Entries[2].Wave = 8;
            Entries[2].ClassName = "Mage";

            Entries[3].PlayerName = "Dalia";
            Entries[3].Score = 7000;
            Entries[3].Wave = 7;
            Entries[3].ClassName = "Priestess";

            Entries[4].PlayerName = "Edwin";
            Entries[4].Score = 6000;
            Entries[4].Wave = 6;
            Entries[4].ClassName = "Rogue";

            Entries[5].PlayerName = "Fenna";
            Entries[5].Score = 5000;
            Entries[5].Wave = 5;
            Entries[5].ClassName = "Priestess";

            Entries[6].PlayerName = "Garrick";
            Entries[6].Score = 4000;
            Entries[6].Wave = 4;
            Entries[6].ClassName = "Gunner";

            Entries[7].PlayerName = "Hilda";
            Entries[7].Score = 3000;
            Entries[7].Wave = 3;
            Entries[7].ClassName = "Rogue";

            Entries[8].PlayerName = "Ivo";
            Entries[8].Score = 2000;
            Entries[8].Wave = 2;
            Entries[8].ClassName = "Mage";

            Entries[9].PlayerName = "Jora";
            Entries[9].Score = 1000;
            Entries[9].Wave = 1;
            Entries[9].ClassName = "Gunner";
        }

        public bool IsHiscore(int score)
        {
            for (int i = 0; i < Entries.Count(); i++)
            {
                // A score equal to an existing one does not count; with the defaults, 1000 fails
                // but 1001 qualifies through the last slot.
                if (Entries[i].Score < score)
                {
                    return true;
                }
            }
            return false;
        }

        public bool InsertScore(string name, string className, int score, int wave)
        {
            bool score_inserted = false;
            HiscoreEntry tmp = new HiscoreEntry();
            for (int i = 0; i < Entries.Count(); i++)
            {
                if (!score_inserted)
                {
                    // The first strictly lower entry is replaced, so entries with an equal score
                    // stay ahead of the new one.
                    if (Entries[i].Score < score)
                    {
                        tmp = Entries[i];
                        Entries[i].PlayerName = name;
                        Entries[i].ClassName = className;
                        Entries[i].Score = score;
                        Entries[i].Wave = wave;

                        score_inserted = true;
                    }
                }
                else
                {
                    // After the insertion, each later slot is swapped with tmp, moving the entry
                    // from the slot above down one place, and whatever remains in tmp after index
                    // 9 is dropped. With the defaults, inserting 7500 replaces 7000 at index 3;
                    // 7000 then moves to index 4, 6000 to index 5, and so on until 1000 falls off.
                    HiscoreEntry tmp2 = tmp;
                    tmp = Entries[i];
                    Entries[i] = tmp2;
                }
            }
            return score_inserted;
        }
    }    
}
