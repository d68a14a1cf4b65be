using System.Collections.Generic;

using Microsoft.Xna.Framework;
using ScreenManagement;
using TorteNor;
using MiroDor;


namespace AlroZa.Creatures.Controller
{
    /// <summary>
    /// Finds players.
    /// </summary>
    class PlayerTargetSelector : ITargetSelector
    {
        /// <summary>
        /// Always returns null, and assigned values are discarded.
        /// </summary>
        public List<CreatureBase> Targets
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Returns the living hero nearest to the creature, and on equal distance the lower slot
        /// wins. If no hero is alive, slot 0's hero is returned, or null when slot 0 is empty.
        /// </summary>
        public CreatureBase SelectTarget(Creature creature)
        {
            int playerIndex = 0;
            float lenght = float.MaxValue;
            for (int i = 0; i < Constants.MaxPlayers; ++i)
            {
                if (null != PlayerState.Players[i] && null != PlayerState.Players[i].ControllingHero)
                {
                    if (PlayerState.Players[i].ControllingHero.Attributes.Life > 0f)
                    {
                        float diff = (PlayerState.Players[i].ControllingHero.Position - creature.Position).Length();

                        if (diff < lenght)
                        {
                            lenght = diff;
                            playerIndex = i;
                        }
                    }
                }
            }

            return PlayerState.Players[playerIndex]?.ControllingHero;
        }
    }
}
