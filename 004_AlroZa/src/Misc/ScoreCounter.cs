using TorteNor;

namespace AlroZa.Misc
{
    /// <summary>
    /// Counts one hero's score during a match and, when the match is over, enters it into the
    /// mode's hiscore list.
    /// </summary>
    public class ScoreCounter
    {
        #region Fields

        private string className_;
        private int score_;
        private int wave_;
        private bool done_;
        private bool inserted_;

        #endregion

        #region Properties

        /// <summary>
        /// The mode's hiscore list; null for modes without one.
        /// </summary>
        public Hiscores Hiscores { get; set; }

        /// <summary>
        /// Starts as the gamer tag; GameOver replaces it with the typed name.
        /// </summary>
        public string PlayerName { get; set; }

        public int TotalScore
        {
            get { return score_; }
        }

        /// <summary>
        /// Whether the score makes the hiscore list. After Done it tells whether it was entered.
        /// </summary>
        public bool IsHiscore
        {
            get
            {
                if (done_)
                {
                    return inserted_;
                }
                return Hiscores != null && Hiscores.IsHiscore(score_);
            }
        }

        #endregion

        #region Initialization

        public ScoreCounter(string playerName, string className)
        {
            PlayerName = playerName;
            className_ = className;
        }

        #endregion

        #region Counting

        /// <summary>
        /// A kill scores the creature's experience.
        /// </summary>
        public void AddKill(CreatureBase creature)
        {
            score_ += creature.Attributes.Experience;
        }

        public void AddScore(int points)
        {
            score_ += points;
        }

        public void NextWave()
        {
            wave_++;
        }

        public void HeroRevived()
        {
            score_ -= Constants.ReviveScorePenalty;
        }

        /// <summary>
        /// Enters the score into the hiscore list with the wave reached.
        /// </summary>
        public void Done()
        {
            inserted_ = Hiscores != null && Hiscores.InsertScore(PlayerName, className_, score_, wave_);
            done_ = true;
        }

        #endregion
    }
}
