/*
 * Drives a melee creature each frame toward a target chosen by the assigned TargetSelector, and
 * attacks once it is close enough and roughly facing that target. Update first rolls for an
 * occasional moan, at most once per 750 ms of game time, and then calls PursueTarget. PursueTarget
 * picks a new target when there is none, when the current one has no life left, or when the
 * selection interval has passed. TargetSelector must be set before the first Update, because
 * PursueTarget calls it with no null check.
 */
using System;
using Microsoft.Xna.Framework;
using TorteNor;
using MiroDor;
using ScreenManagement;

namespace AlroZa.Creatures.Controller
{
    class DirectMeleeController : ICreatureController
    {
        /// <summary>
        /// Total game time in milliseconds of the last moan roll; starting at 0 means the first
        /// roll comes once total game time passes 750 ms.
        /// </summary>
        private double lastMoanTime_ = 0.0;
        /// <summary>
        /// Set from GameState.GameTime, not from the GameTime passed to Update, so it matches the
        /// clock PursueTarget reads.
        /// </summary>
        private double lastTargetSelect_ = 0.0;
        private CreatureBase currentTarget_ = null;
        
        #region ICreatureController Members

        public dCreatureControllerFinished CallbackFunction
        {
            get;
            set;
        }

        public Creature ControllingCreature
        {
            get;
            set;
        }

        public ITargetSelector TargetSelector
        {
            get;
            set;
        }

        public DirectMeleeController(Creature creature)
        {
            ControllingCreature = creature;
        }

        public void Initialize(Microsoft.Xna.Framework.GameTime gameTime)
        {            
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // A roll happens at most once per 750 ms and succeeds 2.5% of the time, so a moan
            // comes about once per 40 rolls, roughly every 30 seconds.
            if (lastMoanTime_ < gameTime.TotalGameTime.TotalMilliseconds - 750)
            {
                lastMoanTime_ = gameTime.TotalGameTime.TotalMilliseconds;
                if (BpRandom.GetRandomDouble() < 0.025)
                {
                    ControllingCreature.Moan();
                }
            }

            PursueTarget();
        }
                
        public void HandleInput(ScreenManagement.InputState input)
        {            
        }
        #endregion

        private void PursueTarget()
        {
            bool targetIntervalPassed =
                (GameState.GameTime.TotalGameTime.TotalMilliseconds - lastTargetSelect_) > Constants.TargetSelectionInterval;
            // The interval check forces a fresh choice even while the current target is still
            // alive.
            if (currentTarget_ == null || currentTarget_.Attributes.Life <= 0 || targetIntervalPassed)
            {
                lastTargetSelect_ = GameState.GameTime.TotalGameTime.TotalMilliseconds;
                currentTarget_ = TargetSelector.SelectTarget(ControllingCreature);
            }

            if (currentTarget_ == null)
            {
                return;
            }
            
            Vector2 moveVector = currentTarget_.Position - ControllingCreature.Position;
            // The length is taken before Normalize, because Normalize changes moveVector in place.
            float distance = moveVector.Length();
            moveVector.Normalize();
            // Example: reach 40 and a damage sphere radius of 20 give 40 + 15 = 55; with a target
            // 32 wide, the creature attacks below 55 + 16 = 71.
            float attackReach = ControllingCreature.EquippedWeapon.Reach +
                ControllingCreature.EquippedWeapon.DamageSphere.Radius * 0.75f;
            float targetRadius = currentTarget_.BoundingBox.Width / 2;
            
            bool attackTarget = false;
            // A ranged weapon counts as in range at any distance.
            if( ControllingCreature.EquippedWeapon.Type == WeaponType.Ranged 
                || distance < attackReach + targetRadius)
            {
                attackTarget = true;
            }

            if (attackTarget)
            {
                if( ControllingCreature.State != CreatureState.Attacking
                    && ControllingCreature.State != CreatureState.Dying
                    && Vector2.Dot(ControllingCreature.Orientation, moveVector) > 0.5f)
                {
                    ControllingCreature.Attack();
                    // Movement stops for the attack, and the return keeps the step below from
                    // setting it again.
                    ControllingCreature.TargetMovementVector = Vector2.Zero;
                    return;
                }
            }

            // Reached when the target is out of reach, not faced closely enough, or an attack is
            // already running. While attacking or dying, the last movement vector is left as it
            // is.
            if (ControllingCreature.State != CreatureState.Attacking
                && ControllingCreature.State != CreatureState.Dying)
            {
                ControllingCreature.TargetMovementVector = moveVector;
                ControllingCreature.ChangeOrientation(moveVector);
            }                            
        }
    }
}
