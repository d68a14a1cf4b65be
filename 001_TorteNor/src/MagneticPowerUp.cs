/*
 * A power-up that locks onto the nearest creature from a shared static target list once one comes
 * within its magnetic range, then flies toward it, accelerating each Update up to a top speed.
 * Targets must be registered through AddTargetCreature before they can attract anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TorteNor
{
    /// <summary>
    /// This more complex powerup will be drawn to any hero that
    /// is positioned inside its magnetic range.
    /// </summary>
    public class MagneticPowerUp : PowerUp
    {
        private float speed_;
        private CreatureBase targetCreature_;

        private float magneticRange_ = 150;
        private float acceleration_ = 0.5f;
        private float topSpeed_ = 15f;

        #region Target creatures
        /// <summary>
        /// Static, so all instances share one target list; nothing here removes creatures from it
        /// automatically.
        /// </summary>
        private static List<CreatureBase> targetCreatures_ = new List<CreatureBase>();

        public static void AddTargetCreature(CreatureBase creature)
        {
            targetCreatures_.Add(creature);
        }

        public static void RemoveTargetCreature(CreatureBase creature)
        {
            targetCreatures_.Remove(creature);
        }

        public static void RemoveAllTargetCreatures()
        {
            targetCreatures_.Clear();
        }
        #endregion

        public MagneticPowerUp()
            : base()
        {
        }

        /// <summary>
        /// The copy starts with no target; acceleration and top speed keep their field defaults.
        /// </summary>
        public MagneticPowerUp(MagneticPowerUp toCopy) : base(toCopy)
        {
            magneticRange_ = toCopy.magneticRange_;
            speed_ = toCopy.speed_;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (targetCreatures_ == null)
                return;

            // Once a target is acquired it is kept, even if it later leaves the range.
            if (targetCreature_ == null)
            {
                float distance;
                targetCreature_ = CollisionDetection.GetNearestCreature(targetCreatures_, Position, magneticRange_, out distance);
            }

            if (targetCreature_ != null)
            {
                // Speed is per Update, not per millisecond: it grows by 0.5 each tick and reaches
                // the cap of 15 after 30 ticks.
                speed_ += acceleration_;
                speed_ = Math.Min(speed_, topSpeed_);
                var direction = targetCreature_.Position - Position;
                direction.Normalize();
                Position += direction * speed_;
            }
        }
    }
}
