using MiroDor;

namespace AlroZa.Misc
{
    /// <summary>
    /// Stores score, level and name. Used in the highscorelist screen
    /// </summary>
    public struct HiscoreEntry
    {
        #region properties and attributes

        /// <summary>
        /// A struct, so entries are copied on assignment; change a stored entry by replacing it.
        /// </summary>
        public string PlayerName;
        public string ClassName;
        public int Score;
        public int Wave;

        #endregion
    }
}
