/*
 * Carries a PlayerIndex as EventArgs, set once in the constructor and read back only through the
 * property.
 */
using System;
using Microsoft.Xna.Framework;


namespace AlroZa.Screens
{
    class PlayerIndexEventArgs : EventArgs
    {
        PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
