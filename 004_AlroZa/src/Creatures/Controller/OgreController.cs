/*
 * Drives one ogre as a state machine that Update steps once per call. The ogre waits off the
 * playfield for ten seconds, then walks to a point just inside the wall it started against. After
 * that it loops: it stands facing the chosen target for a rest period, then either roars by
 * activating its special, at most twice in a row, or charges at a destination that drifts toward
 * the target each frame. It attacks when within weapon reach or when blocked. Two timed boosts
 * change the creature's stats: a random speed boost during a charge, and a close-combat boost to
 * turning, damage and attack rate near a target. UpdateBooster counts both down before each step.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using ScreenManagement;
using TorteNor;
using MiroDor;

namespace AlroZa.Creatures.Controller
{
    /// <summary>
    /// A controller for the Ogre Ai
    /// </summary>
    class OgreController : ICreatureController
    {
        private enum Mode
        {
            /// <summary>
            /// Initialize sets FarAway as the starting state.
            /// </summary>
            FarAway,
            Idle,
            EnterPlayfield,
            ChooseTarget,
            Roaring,
            Charge,
            Attacking,
            ClearingPath,
        }

        #region Properties

        /// <summary>
        /// Gets or sets the controlling creature.
        /// </summary>
        /// <value>The controlling creature.</value>
        public Creature ControllingCreature { get; set; }
        /// <summary>
        /// Gets or sets the target selector.
        /// </summary>
        /// <value>The target selector.</value>
        public ITargetSelector TargetSelector { get; set; }

        /// <summary>
        /// Called when ai state change to finished.
        /// </summary>
        public dCreatureControllerFinished CallbackFunction { get; set; }

        #endregion

        #region Data members

        /// <summary>
        /// The turn boost is added to TurningSpeed. The attack-rate value scales the rest after an
        /// attack, so 3000 ms becomes 600 ms. The boost starts when a target is closer than the
        /// 150-unit radius, and the damage boost is added to the weapon's damage sphere.
        /// </summary>
        const float closeCombatTurnBoostValue_ = 0.5f;
        const float closeCombatAttackRateBoostValue_ = 0.2f;
        const float closeCombatBoostActivationRadius_ = 150;
        const short closeCombatDamageBoost_ = 400;

        private Mode mode_;
        /// <summary>
        /// This is the point the ogre walks toward: first an entry point, then during a charge a
        /// point that UpdateDestination moves a little toward the target each frame.
        /// </summary>
        private Vector2 destination_ = new Vector2();
        private Vector2 destinationDirection_ = new Vector2();
        /// <summary>
        /// Rest countdown read in ChooseTarget; the ogre acts on the target once it drops below
        /// zero.
        /// </summary>
        private TimeSpan timeStandAround_;
        private TimeSpan timeWaitAfterSpawn_;
        private CreatureBase currentTarget_;
        /// <summary>
        /// Counts consecutive roars; it caps roaring at two in a row and goes back to 0 when a
        /// charge starts.
        /// </summary>
        private int roarAmount_;

        private bool speedBoostActive_;
        private TimeSpan speedBoostTimeRemaining_;
        private float speedBoostValue_;
        /// <summary>
        /// Chance, checked on every Update during a charge, of starting a speed boost.
        /// </summary>
        private double speedBoostChance_ = 0.02;

        private bool closeCombatBoostActive_;
        private TimeSpan closeCombatBoostTimeRemaining_;

        /// <summary>
        /// Blend weight for UpdateDestination. CalculateSpeedBoost changes it for hero targets, and
        /// the new value is kept after the boost ends.
        /// </summary>
        private float precision_ = 0.05f;
        #endregion

        public OgreController(Creature creature)
        {
            ControllingCreature = creature;
            TargetSelector = new PlayerTargetSelector();
        }

        public void Initialize(GameTime gameTime)
        {
            // The ogre starts off the playfield and enters only after the ten-second wait runs
            // out.
            mode_ = Mode.FarAway;
            ControllingCreature.IsOffPlayfield = true;
            timeWaitAfterSpawn_ = new TimeSpan(0, 0, 10);
        }

        public void Update(GameTime gameTime)
        {
            // Boost timers are ticked before the state step, so a boost that ran out is removed
            // before this frame's movement and attack checks.
            UpdateBooster(gameTime);

            switch (mode_)
            {
                case Mode.FarAway:

                    timeWaitAfterSpawn_ -= gameTime.ElapsedGameTime;

                    if (timeWaitAfterSpawn_ < TimeSpan.Zero)
                    {
                        mode_ = Mode.Idle;
                        ControllingCreature.IsOffPlayfield = false; // wait a little, then go ballistic
                        ControllingCreature.Moan();
                    }
                    break;

                case Mode.Idle:

                    // Idle lasts one update: it picks the entry point, switches state and starts
                    // moving at once.
                    destination_ = PickInitialDestination();
                    mode_ = Mode.EnterPlayfield;
                    MoveTo(destination_);

                    break;

                case Mode.EnterPlayfield:

                    MoveTo(destination_);
    
                    Vector2 vectorToDestination = ControllingCreature.Position - destination_;
                    // Arrival counts as within 50 units. It then sets a 2000 to 4000 ms rest and
                    // moves to target selection.
                    bool arrivedAtDestination = vectorToDestination.Length() < 50;

                    if (arrivedAtDestination)
                    {
                        int randomRestTime = BpRandom.GetRandomInteger(2000, 4000);
                        timeStandAround_ = new TimeSpan(0, 0, 0, 0, randomRestTime);
                        mode_ = Mode.ChooseTarget;
                    }

                    break;

                case Mode.ChooseTarget:

                    // The ogre stands still while it picks a target and waits out its rest.
                    ControllingCreature.TargetMovementVector = Vector2.Zero;

                    timeStandAround_ -= gameTime.ElapsedGameTime;

                    // The target is picked again every frame while standing. With no target the
                    // method returns and the mode stays the same, but the rest timer has already
                    // been counted down.
                    currentTarget_ = TargetSelector.SelectTarget(ControllingCreature);

                    if (currentTarget_ == null)
                        return;

                    Vector2 toTarget = currentTarget_.Position - ControllingCreature.Position;

                    if (toTarget.Length() < closeCombatBoostActivationRadius_)
                        StartCloseCombatBoost();

                    ControllingCreature.ChangeOrientation(toTarget);


                    if (timeStandAround_ < TimeSpan.Zero)
                    {

                        // A 30% chance to roar applies only while fewer than two roars happened in
                        // a row. After two roars, the next time the rest runs out always starts a
                        // charge and resets the count.
                        if (BpRandom.GetRandomDouble() < 0.3 && roarAmount_ < 2)
                        {
                            roarAmount_++;
                            ControllingCreature.ActivateSpecial();
                            ControllingCreature.Moan();
                            mode_ = Mode.Roaring;
                        }
                        else
                        {
                            roarAmount_ = 0;
                            // The charge starts aimed at where the target stood when the decision
                            // was made; UpdateDestination then pulls that point toward the
                            // target's later positions.
                            destination_ = currentTarget_.Position;
                            mode_ = Mode.Charge;
                        }
                    }

                    break;

                case Mode.Charge:
                    
                    // A blocked ogre attacks to clear the way, but the rest of this case still
                    // runs in the same frame. If the destination is also within reach, the mode
                    // ends up as Attacking rather than ClearingPath.
                    if (ControllingCreature.MovementBlocked)
                    {
                        ControllingCreature.Attack();
                        mode_ = Mode.ClearingPath;
                    }


                    if (currentTarget_ == null)
                        return;

                    UpdateDestination();

                    if (BpRandom.GetRandomDouble() < speedBoostChance_)
                        StartSpeedBoost();

                    // Reach is taken from the equipped weapon, so a longer weapon ends the charge
                    // sooner.
                    float distanceToDestination = (ControllingCreature.Position - destination_).Length();

                    bool distanceToDestinationCheck = distanceToDestination < ControllingCreature.EquippedWeapon.Reach;

                    if (distanceToDestinationCheck)
                    {
                        StopSpeedBoost();
                        // Reaching the destination ends any speed boost, then stomps and attacks.
                        ControllingCreature.Stomp(null);
                        ControllingCreature.Attack();
                        mode_ = Mode.Attacking;
                    }
                    else
                    {
                        MoveTo(destination_);
                    }
                    break;

                case Mode.Attacking:
                    // The ogre waits until the creature has left its Attacking state. It then
                    // rests 1000 to 4000 ms, cut to 20% while the close-combat boost is on, so
                    // 2500 ms becomes 500 ms.
                    if (ControllingCreature.State != CreatureState.Attacking)
                    {
                        int restTime = BpRandom.GetRandomInteger(1000, 4000);

                        if(closeCombatBoostActive_)
                            restTime = (int)(restTime * closeCombatAttackRateBoostValue_);

                        timeStandAround_ = new TimeSpan(0, 0, 0, 0, restTime);
                        mode_ = Mode.ChooseTarget;
                    }
                    break;

                case Mode.ClearingPath:

                    // After a path-clearing attack the ogre goes straight back to target
                    // selection, without a rest.
                    if (ControllingCreature.State != CreatureState.Attacking)
                        mode_ = Mode.ChooseTarget;
                    break;

                case Mode.Roaring:
                    // A roar lasts as long as the creature stays in its Casting state, and then a
                    // short 250 ms pause comes before the next choice.
                    if (ControllingCreature.State != CreatureState.Casting)
                    {
                        timeStandAround_ = new TimeSpan(0, 0, 0, 0, 250);
                        mode_ = Mode.ChooseTarget;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Each active boost is counted down by the frame time and removed once its remaining time
        /// drops below zero.
        /// </summary>
        private void UpdateBooster(GameTime gameTime)
        {
            if (speedBoostActive_)
            {
                speedBoostTimeRemaining_ -= gameTime.ElapsedGameTime;

                if (speedBoostTimeRemaining_ < TimeSpan.Zero)
                {
                    StopSpeedBoost();
                }
            }

            if (closeCombatBoostActive_)
            {
                closeCombatBoostTimeRemaining_ -= gameTime.ElapsedGameTime;

                if (closeCombatBoostTimeRemaining_ < TimeSpan.Zero)
                {
                    StopCloseCombatBoost();
                }
            }
        }

        private void UpdateDestination()
        {
            // precision_ determines how closely the ogre tries to reach-out to the target
            Vector2 currentTargetPosition = currentTarget_.Position;
            // This blend moves the destination a fraction of the way toward the target each frame.
            // With precision 0.05, a destination at (0,0) and a target at (100,0), it becomes
            // (5,0), then (9.75,0). A higher precision follows a moving target more tightly.
            destination_ = precision_ * currentTargetPosition + (1 - precision_) * destination_;
        }

        /// <summary>
        /// Spawn positions lying exactly on a wall are checked in the order left, right, top,
        /// bottom. Only the matching axis is moved 150 to 300 units inward. Any other position gets
        /// a random frame position.
        /// </summary>
        private Vector2 PickInitialDestination()
        {
            float x = ControllingCreature.Position.X;
            float y = ControllingCreature.Position.Y;

            Vector2 destination = ControllingCreature.Position;

            if (x == 0)     // left wall
            {
                destination.X = BpRandom.GetRandomInteger(150, 300);
            }
            else if (x == Playfield.Width) // right wall
            {
                destination.X = Playfield.Width - BpRandom.GetRandomInteger(150, 300);
            }
            else if (y == 0) // top wall
            {
                destination.Y = BpRandom.GetRandomInteger(150, 300);
            }
            else if (y == Playfield.Height) // bottom wall
            {
                destination.Y = Playfield.Height - BpRandom.GetRandomInteger(150, 300);
            }
            else // default
            {
                destination = Playfield.GetRandomFramePosition(150, 300);
            }

            return destination;
        }
	
        /// <summary>
        /// Move ogre towards a destination.
        /// </summary>
        private void MoveTo(Vector2 destination)
        {
            // Returning on a zero direction skips Normalize and leaves the previous
            // TargetMovementVector as it was.
            destinationDirection_ = destination - ControllingCreature.Position;

            // Hack. I don't know why this throws exceptions sometimes
            if (destinationDirection_ == Vector2.Zero)
                return;

            destinationDirection_.Normalize();

            ControllingCreature.ChangeOrientation(destinationDirection_);
            // Movement follows Orientation as updated by ChangeOrientation, not the raw direction
            // vector.
            ControllingCreature.TargetMovementVector = ControllingCreature.Orientation;
        }

        /// <summary>
        /// No input handling is implemented for this controller.
        /// </summary>
        public void HandleInput(InputState input)
        {
        }

        /// <summary>
        /// Hero targets set both the speed bonus and the chase precision by class; Rogue gets the
        /// largest of both. Any other target gets a 4.5 bonus and leaves precision as it was. A
        /// hero class not listed keeps the previous values.
        /// </summary>
        private void CalculateSpeedBoost()
        {
            Hero h = currentTarget_ as Hero;

            if (h != null)
            {
                switch (h.Class)
                {
                    case CharacterClass.Gunner:
                        speedBoostValue_ = 2.5f;

                        precision_ = 0.045f;
                        break;
                    case CharacterClass.Rogue:
                        speedBoostValue_ = 6f;
                        
                        precision_ = 0.085f;
                        break;
                    case CharacterClass.Mage:
                        speedBoostValue_ = 5.25f;

                        precision_ = 0.065f;
                        break;
                    case CharacterClass.Priestess:
                        speedBoostValue_ = 5.25f;

                        precision_ = 0.065f;
                        break;
                }
            }
            else speedBoostValue_ = 4.5f;
        }

        /// <summary>
        /// The speed bonus is added and animation frames are halved for 1000 to 1500 ms.
        /// StopSpeedBoost subtracts the same speedBoostValue_, which is safe because
        /// CalculateSpeedBoost runs only here, after the active check.
        /// </summary>
        public void StartSpeedBoost()
        {
            // prevent the boost from getting longer
            if (speedBoostActive_) return;

            speedBoostActive_ = true;

            CalculateSpeedBoost();


            ControllingCreature.Attributes.Speed += speedBoostValue_;
            int t = BpRandom.GetRandomInteger(1000, 1500);
            speedBoostTimeRemaining_ = new TimeSpan(0, 0, 0, 0, t);
            ControllingCreature.Animation.FrameDuration /= 2;

        }

        public void StopSpeedBoost()
        {
            // This check stops a double subtraction, since both the timer and reaching the target
            // call this method.
            if (!speedBoostActive_)
                return;

            ControllingCreature.Attributes.Speed -= speedBoostValue_;
            ControllingCreature.Animation.FrameDuration *= 2;
            speedBoostActive_ = false;
        }

        /// <summary>
        /// Turning speed and weapon damage are both raised for a fixed 2500 ms. An active boost is
        /// neither stacked nor extended.
        /// </summary>
        public void StartCloseCombatBoost()
        {
            // prevent the boost from getting longer
            if (closeCombatBoostActive_) return;

            closeCombatBoostActive_ = true;


            ControllingCreature.Attributes.TurningSpeed += closeCombatTurnBoostValue_;
            ControllingCreature.EquippedWeapon.DamageSphere.Damage += closeCombatDamageBoost_;
            closeCombatBoostTimeRemaining_ = new TimeSpan(0, 0, 0, 0, 2500);
        }

        public void StopCloseCombatBoost()
        {
            // Unlike StopSpeedBoost there is no active check, so each call subtracts again;
            // UpdateBooster calls it only while the boost is active.
            ControllingCreature.Attributes.TurningSpeed -= closeCombatTurnBoostValue_;
            ControllingCreature.EquippedWeapon.DamageSphere.Damage -= closeCombatDamageBoost_;
            closeCombatBoostActive_ = false;
        }
    }
}
