/*
 * Holds one Hiscores list per game mode and looks them up by the mode name. Initialize adds four
 * lists. Calling it again appends duplicates, and the lookup then returns the first match.
 */
using System.Collections.Generic;

namespace AlroZa.Misc
{
    public class HiscoresSet
    {
        #region Fields

        List<Hiscores> lists_ = new List<Hiscores>();

        #endregion

        #region Properties
        
        public List<Hiscores> Lists
        {
            get { return lists_; }
        }

        #endregion

        #region Initialization and Update

        public void Initialize()
        {
            Hiscores hiscores = new Hiscores();
            hiscores.Initialize("Classic Mode");
            lists_.Add(hiscores);

            hiscores = new Hiscores();
            hiscores.Initialize("Classic Mode Co-op");
            lists_.Add(hiscores);

            hiscores = new Hiscores();
            hiscores.Initialize("Survival Mode");
            lists_.Add(hiscores);

            hiscores = new Hiscores();
            hiscores.Initialize("Survival Mode Co-op");
            lists_.Add(hiscores);
        }

        /// <summary>
        /// The match is exact and case-sensitive. The method returns null when no list has that
        /// name, including before Initialize has run.
        /// </summary>
        public Hiscores GetHiscoreList(string gameMode)
        {
            foreach (Hiscores item in lists_)
            {
                if (item.ListName == gameMode)
                    return item;
            }

            return null;
        }

        #endregion
    }
}
