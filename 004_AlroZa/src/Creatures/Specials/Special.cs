using System.Collections.Generic;

using Microsoft.Xna.Framework;
using TorteNor;
using MiroDor;
using MiroDor.Graphics;



namespace AlroZa.Creatures.Specials
{
    /// <summary>
    /// Base class of all Specials.
    /// </summary>
    class Special
    {
        /// <summary>
        /// Static, so these are shared by all specials of all casters.
        /// </summary>
        public static GameServiceContainer GameServices { get; set; }
        public static List<CreatureBase> CreaturesAround { get; set; }

        // the creature which casts the special
        protected Creature caster_;
        public Creature Caster
        {
            get { return caster_; }
            set { caster_ = value; }
        }

        /// <summary>
        /// Implements the behaviour of each specific special.
        /// To be called when button was pressed and player has enough resources.
        /// </summary>
        public virtual void Trigger(Vector2 position, Vector2 orientation)
        {
        }
    }
}
