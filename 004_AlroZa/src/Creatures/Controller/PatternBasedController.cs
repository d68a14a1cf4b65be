/*
 * Drives a creature that chases a target chosen by its TargetSelector and attacks in bursts, with
 * burst size, spacing and pause taken from the creature's AttackPattern. Each Update may play a
 * random moan, starts a new attack phase once tpNextAttackPhase_ has passed, and then calls
 * PursueTarget. PursueTarget refreshes the target and attacks if CanAttackTarget allows; otherwise
 * it either stops and faces the target or walks toward it. Attack timing reads GameState.GameTime,
 * while the moan timer uses the GameTime passed to Update. TargetSelector must be assigned before
 * the first Update.
 */
using System;
using TorteNor;
using Microsoft.Xna.Framework;

namespace AlroZa.Creatures.Controller
{
    class PatternBasedController : ICreatureController
    {
        public dCreatureControllerFinished CallbackFunction { get; set; }
        public Creature ControllingCreature { get; set; }
        public ITargetSelector TargetSelector { get; set; }
        /// <summary>
        /// Total milliseconds of the last moan check, so the random roll happens at most once per
        /// 750 ms.
        /// </summary>
        private double lastMoanTime_;
        /// <summary>
        /// Total milliseconds of the last target selection, used for the 1500 ms reselect rule in
        /// PursueTarget.
        /// </summary>
        private double lastTargetSelect_;

        public PatternBasedController(Creature creature)
        {
            ControllingCreature = creature;
            // tpNextAttackPhase_ is still 0 here, so SetupAttackPhase sets it to the current time,
            // and copying it makes the first attack available at once.
            SetupAttackPhase();
            tpNextAttack_ = tpNextAttackPhase_;
            // Read once here; Update never checks the weapon type again.
            isWeaponRanged_ = ControllingCreature.EquippedWeapon.Type == WeaponType.Ranged;
        }

        #region Initialize
        public void Initialize(GameTime gameTime)
        {
        }
        #endregion

        #region Update
        public void Update(GameTime gameTime)
        {
            if (lastMoanTime_ < gameTime.TotalGameTime.TotalMilliseconds - 750)
            {
                lastMoanTime_ = gameTime.TotalGameTime.TotalMilliseconds;
                if (MiroDor.BpRandom.GetRandomDouble() < 0.025d)
                {
                    ControllingCreature.Moan();
                }
            }
            if (tpNextAttackPhase_ < GameState.GameTime.TotalGameTime.TotalMilliseconds)
            {
                SetupAttackPhase();
            }

            PursueTarget();
        }

        private void AttackTarget()
        {
            // attacks_ counts attacks in the current phase and is compared with maxAttacks_ in
            // CanAttackTarget, while tpNextAttack_ keeps attackDelay_ ms between attacks.
            attacks_++;
            tpNextAttack_ = GameState.GameTime.TotalGameTime.TotalMilliseconds + attackDelay_;
            ControllingCreature.Attack();
            ControllingCreature.TargetMovementVector = Vector2.Zero;
        }

        private bool CanAttackTarget()
        {
            bool isStunned = ControllingCreature.State == CreatureState.Dying || ControllingCreature.State == CreatureState.Attacking || ControllingCreature.State == CreatureState.Dead;
            bool attackAvailable = tpNextAttack_ <= GameState.GameTime.TotalGameTime.TotalMilliseconds;
            // Example: with maxAttacks_ 3 and attackDelay_ 500, attacks fall at t, t+500 and
            // t+1000, then stop until SetupAttackPhase resets attacks_.
            bool canAttackTarget = !isStunned && TargetInRange() && attackAvailable && attacks_ < maxAttacks_;
            return canAttackTarget;
        }

        private bool TargetInRange()
        {
            float weaponReach = ControllingCreature.EquippedWeapon.Reach;
            float targetSize = currentTarget_.BoundingBox.Width / 2;
            // Ranged weapons always count as in range; a melee creature with reach 40 against a
            // target 30 wide must be closer than 40 + 15 = 55.
            bool targetInRange = isWeaponRanged_ || targetDistance_ < (weaponReach + targetSize);
            return targetInRange;
        }

        private void PursueTarget()
        {
            bool targetAlive;
            Vector2 vectorToTarget;
            const int CheckTargetDelayMs = 1500;
            TimeSpan totalGameTime = GameState.GameTime.TotalGameTime;
            bool checkTargetDelay = totalGameTime.TotalMilliseconds - lastTargetSelect_ > CheckTargetDelayMs;

            // A new target is requested when there is none, when it has no life left, or every
            // 1500 ms even if it is still valid.
            if (currentTarget_ == null || currentTarget_.Attributes.Life <= 0 || checkTargetDelay)
            {
                
                lastTargetSelect_ = GameState.GameTime.TotalGameTime.TotalMilliseconds;
                currentTarget_ = TargetSelector.SelectTarget(ControllingCreature);
            }
            // With no target the creature's movement vector is left as it was.
            if (currentTarget_ == null) return;

            vectorToTarget = currentTarget_.Position - ControllingCreature.Position;
            targetDistance_ = vectorToTarget.Length();


            if (CanAttackTarget())
            {
                AttackTarget();
                return;
            }

            // Melee creatures stop once within reach, and ranged creatures stop within 250 units;
            // in both cases they still turn to face the target.
            if (TargetInRange() && !isWeaponRanged_ || (isWeaponRanged_ && targetDistance_ < 250))
            {
                ControllingCreature.TargetMovementVector = Vector2.Zero;
                ControllingCreature.ChangeOrientation(new Vector2(vectorToTarget.X, vectorToTarget.Y));
            }
            else
            {
                // A Dying or Attacking creature gets no new movement vector, so it keeps the last one.
                if (ControllingCreature.State != CreatureState.Dying && ControllingCreature.State != CreatureState.Attacking)
                {
                    vectorToTarget.Normalize();
                    ControllingCreature.TargetMovementVector = new Vector2(vectorToTarget.X, vectorToTarget.Y);
                    ControllingCreature.ChangeOrientation(new Vector2(vectorToTarget.X, vectorToTarget.Y));
                }
            }
        }
        #endregion

        #region HandleInput
        public void HandleInput(ScreenManagement.InputState input)
        {
        }
        #endregion

        #region Attackpattern
        private void SetupAttackPhase()
        {
            attacks_ = 0;
            maxAttacks_ = MiroDor.BpRandom.GetRandomInteger(
                ControllingCreature.AttackPattern.AttacksMin,
                ControllingCreature.AttackPattern.AttacksMax);
            attackDelay_ = MiroDor.BpRandom.GetRandomInteger(
                ControllingCreature.AttackPattern.AttackDelayMin,
                ControllingCreature.AttackPattern.AttackDelayMax);

            int attackInterval = MiroDor.BpRandom.GetRandomInteger(
                ControllingCreature.AttackPattern.IntervalMin,
                ControllingCreature.AttackPattern.IntervalMax);

            if (tpNextAttackPhase_ != 0)
            {
                // Later phases start attackInterval ms from now; the first call, with the field
                // still 0, starts a phase immediately.
                tpNextAttackPhase_ = GameState.GameTime.TotalGameTime.TotalMilliseconds + attackInterval;
            }
            else
            {
                tpNextAttackPhase_ = GameState.GameTime.TotalGameTime.TotalMilliseconds;
            }
        }
        #endregion

        private double tpNextAttackPhase_;
        private double tpNextAttack_;
        private int attacks_;
        private int attackDelay_;
        private int maxAttacks_;
        private CreatureBase currentTarget_;
        private float targetDistance_;
        private bool isWeaponRanged_;
    }
}
