using System;
using MiroDor.Graphics;
using Microsoft.Xna.Framework;

namespace TorteNor
{
    /// <summary>
    /// Provides a class representing a creature that can deal damage to other creatures.
    /// All other creatures have to inherit from this class.
    /// </summary>
    public class CreatureBase : GameObject
    {
        /// <summary>
        /// Current state of the creature
        /// </summary>
        protected CreatureState state_;

        /// <summary>
        /// Provides the current creature attributes
        /// </summary>
        public Attributes Attributes { get; set; }

        /// <summary>
        /// Gives access to the base attributes (w/o. effects)
        /// </summary>
        public Attributes BaseAttributes { get; set; }

        /// <summary>
        /// Gets / Sets the color tint of the creature
        /// </summary>
        public Color ColorTint
        {
            get { return colorTint_; }
            set { colorTint_ = value; }
        }

        /// <summary>
        /// The unique ID of a creature class
        /// </summary>
        public int Id
        {
            get;
            set;
        }
        
        /// <summary>
        /// Is this creature a boss?
        /// </summary>
        public bool IsBoss
        {
            get;
            set;
        }

        /// <summary>
        /// The name of a creature class
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The set of sound files for a creature
        /// </summary>
        public string SoundSet
        {
            get;
            set;
        }

        /// <summary>
        /// The current state of a creature
        /// </summary>
        public CreatureState State
        {
            get { return state_; }
        }


        #region Initialization

        /// <summary>
        /// Provides the color of the creature
        /// </summary>
        private Color colorTint_ = Color.White;

        #endregion

        public CreatureBase()
        {
            
        }

        public void CloneFrom(CreatureBase toClone)
        {
            
            base.CloneFrom(toClone);
            // The current attributes restart as a separate copy of the base attributes, so the
            // template's active effects are not carried over. IsBoss and State are not copied.
            BaseAttributes = toClone.BaseAttributes.Clone();
            Attributes = BaseAttributes.Clone();
            ColorTint = toClone.ColorTint;
            Id = toClone.Id;
            Name = toClone.Name;
            SoundSet = toClone.SoundSet;
        }

        #region Methods

        /// <summary>
        /// Changes the creatures state to "Dying"
        /// </summary>
        /// <param name="direction">Velocity vector of the last attack hit</param>
        public virtual void Die(Vector2 direction)
        {
            // No guard is applied here; TakeDamage is what keeps a dying creature from dying
            // twice.
            state_ = CreatureState.Dying;
        }


        public virtual void Escaping()
        {
            // Dying and Dead cannot be replaced by an escape state.
            if(state_ != CreatureState.Dying && state_ != CreatureState.Dead)
                state_ = CreatureState.Escaping;
        }

        public virtual void Escaped()
        {
            if (state_ != CreatureState.Dying && state_ != CreatureState.Dead)
                state_ = CreatureState.Escaped;
        }

        public bool CanChangeOrientation()
        {
            return state_ == CreatureState.Idle ||
                    state_ == CreatureState.Walking ||
                    state_ == CreatureState.Escaping ||
                    state_ == CreatureState.Flying;
        }

        public bool CanMove()
        {
            // Attacking blocks movement unless CanAttackWhileWalking is set. A Speed of 0 always
            // blocks it.
            if (State != CreatureState.Dying
                && State != CreatureState.Dead
                && State != CreatureState.Spawning
                && State != CreatureState.Casting
                && (Attributes.CanAttackWhileWalking || State != CreatureState.Attacking)
                && Attributes.Speed != 0)
            {
                return true;
            }
            return false;
        }

        public void ChangeOrientation(Vector2 targetOrientation)
        {
            // A zero target has no direction, so the orientation is left unchanged.
            if (targetOrientation == Vector2.Zero)
            {
                return;
            }
            if (CanChangeOrientation())
            {


                targetOrientation.Normalize();

                //Calculate turn angle
                double currAngle = (float) Math.Atan2(orientation_.Y, orientation_.X);
                double targetAngle = (float) Math.Atan2(targetOrientation.Y, targetOrientation.X);


                // Atan2 angles lie in (-π, π]. The sign is flipped when the raw gap is over π so
                // the turn takes the short way. Example: from 170° to -170°, the creature turns by
                // +20° through 180°.
                double signedDiff = targetAngle - currAngle;
                if (Math.Abs(signedDiff) > Math.PI)
                {
                    signedDiff = currAngle - targetAngle;
                }

                // The gap is measured the short way round, also across the ±π boundary.
                double turnAngle = Math.Min(Math.Abs(targetAngle - currAngle), 2 * Math.PI - Math.Abs(targetAngle - currAngle));

                // TurningSpeed is in radians per call. A smaller gap snaps straight to the target.
                if (turnAngle < Attributes.TurningSpeed)
                {
                    orientation_ = targetOrientation;
                }
                else
                {
                    Vector2 diff = targetOrientation - orientation_;
                    // For unit vectors a difference longer than 1 means more than 60° apart. Those
                    // turn by a fixed angle; closer targets are blended.
                    if (diff.Length() > 1)
                    {
                        turnAngle = Attributes.TurningSpeed;
                        //Sign
                        turnAngle *= Math.Sign(signedDiff);


                        double finalAngle = currAngle + turnAngle;

                        orientation_.X = (float) Math.Cos(finalAngle);
                        orientation_.Y = (float) Math.Sin(finalAngle);
                        orientation_.Normalize();
                    }
                    else
                    {
                        // Moves this fraction of the gap and then renormalizes. Example:
                        // TurningSpeed 0.1 covers 10% of the difference.
                        orientation_ += diff*Attributes.TurningSpeed;
                    }

                    orientation_.Normalize();                                        
                }
            }
        }

        public virtual void KilledCreature(CreatureBase creature)
        {
            
        }

        public virtual void Spawn()
        {
            
        }

        /// <summary>
        /// Takes damage from a source, reducing the Life attribute.
        /// When life is below 0, changes to "Dying" state
        /// </summary>
        /// <param name="source">The projectile or source then inflicted the damage</param>
        /// <param name="amount">The damage points to take</param>
        /// <param name="direction">Velocity vector of the last attack hit</param>
       public virtual void TakeDamage(CreatureBase source, int amount, Vector2 direction)
        {
            // Amounts below 1 are ignored. Dying and dead creatures take no damage, so a kill is
            // credited only once.
            if (amount < 1 || state_ == CreatureState.Dying || state_ == CreatureState.Dead)
            {
                return;
            }
            Attributes.Life -= amount;

            // Life reaching exactly 0 also counts as death.
            if (Attributes.Life <= 0)
            {

                // Damage without a source still kills, but no creature is credited.
                if(source != null)
                {
                    // The killer is notified before Die runs, so it still sees the victim's
                    // previous state.
                    source.KilledCreature(this);
                }
                Die(direction);
            }
       }

        /// <summary>
        /// Only upper bounds are enforced. Values below the maximum are kept as they are.
        /// </summary>
        protected void ValidateAttributes(Attributes maxAttributes)
        {
            Attributes.AttackRate = Math.Min(Attributes.AttackRate, maxAttributes.AttackRate);
            Attributes.Speed = Math.Min(Attributes.Speed, maxAttributes.Speed);

        }
        #endregion
    }
}
