using AlroZa.Creatures;
using Microsoft.Xna.Framework;

namespace AlroZa
{
    /// <summary>
    /// container for information about a player
    /// </summary>
    class Player
    {
        // hardware player index
        public PlayerIndex? XboxPlayerIndex { get; set; }

        // ingame player index
        public int IngamePlayerIndex { get; set; }

        // flag for usage of keyboard setup
        public bool IsUsingKeyboard { get; set; }

        // player's chosen superhero
        public AlroZa.Creatures.Hero ControllingHero { get; set; }

        /// <summary>
        /// returns a string representation of the gamer tag
        /// </summary>
        /// <returns></returns>
        public string GetGamerTag()
        {
            // Only keyboard players get a fixed tag. Every other player gets "N/A", whether or not
            // XboxPlayerIndex is set.
            if (IsUsingKeyboard)
                return "PC-Player";

            return "N/A";
        }
    }
}
