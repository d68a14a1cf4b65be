/*
 * Runs a stationary tower through a fixed cycle: it jitters at its spawn point while spawning,
 * waits for a target, charges, then fires one full sweep of 25 shots spread evenly around a circle
 * before going back to idle. The firing directions are computed once in the constructor, and
 * Update moves through the Mode states one step per call. Initialize must run before Update, since
 * Spawning mode jitters around spawnPosition_, which otherwise stays at the zero vector.
 * TargetSelector must be set before Idle mode calls it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ScreenManagement;
using TorteNor;
using MiroDor;

namespace AlroZa.Creatures.Controller
{
    class MageTowerController : ICreatureController
    {
        /// <summary>
        /// The cycle runs Spawning, Idle, Charging, SettingUpAttack, Attacking, then back to Idle;
        /// Spawning is entered only once.
        /// </summary>
        private enum Mode
        {
            Spawning,
            Idle,
            Charging,
            SettingUpAttack,
            Attacking,
        }

        /// <summary>
        /// Number of shots in one sweep, which is also the number of precomputed directions.
        /// </summary>
        private const int shootingDirections_ = 25;
        private Mode mode_ = Mode.Spawning;
        private Vector2 spawnPosition_;
        private TimeSpan chargeTimer_;
        private TimeSpan fireInterval_;
        /// <summary>
        /// Index into shootingDirectionVectors_ of the next shot in the current sweep.
        /// </summary>
        private int currentVector_ = 0;
        private List<Vector2> shootingDirectionVectors_ = new List<Vector2>();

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
        
        public MageTowerController(Creature creature)
        {
            ControllingCreature = creature;
            // Set to zero so the tower never walks on its own.
            ControllingCreature.TargetMovementVector = Vector2.Zero;

            for (int i = 0; i < shootingDirections_; ++i)
            {
                // Angles run from +Y toward +X. For example, i = 1 gives rot ≈ 0.2513 rad (14.4°),
                // so the vector is about (0.249, 0.969), and i = 0 gives (0, 1).
                float rot = MathHelper.TwoPi / shootingDirections_ * i;
                shootingDirectionVectors_.Add(new Vector2((float)Math.Sin(rot), (float)Math.Cos(rot)));
            }
        }

        public void Initialize(Microsoft.Xna.Framework.GameTime gameTime)
        {            
            spawnPosition_ = ControllingCreature.Position;
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            switch (mode_)
            {
                case Mode.Spawning:
                    // Stays in Mode.Spawning while the creature is Spawning. Once its state changes, the
                    // first charge is set to 1 s.
                    if (ControllingCreature.State != CreatureState.Spawning)
                    {
                        mode_ = Mode.Idle;
                        chargeTimer_ = new TimeSpan(0, 0, 0, 0, 1000);
                    }
                    // Recomputed from the fixed spawn point on every call, so the jitter never
                    // drifts away. This also runs on the call that switches to Idle.
                    ControllingCreature.Position = spawnPosition_ + BpRandom.GetRandomUnitVector2() * 3;                    
                    break;
                case Mode.Idle:
                    if (TargetsAround())
                    {
                        // The 1 s from Spawning is still positive here, so the first charge lasts
                        // 1 s. After a sweep the timer has run below zero, so later charges last 3
                        // s.
                        if (chargeTimer_ <= TimeSpan.Zero)
                        {
                            chargeTimer_ = new TimeSpan(0, 0, 0, 0, 3000);
                        }
                        mode_ = Mode.Charging;
                    }
                    break;
                case Mode.Charging:
                    // The target is not checked again while charging, so a sweep fires even if
                    // every target has left.
                    chargeTimer_ -= gameTime.ElapsedGameTime;
                    if (chargeTimer_ < TimeSpan.Zero)
                    {
                        mode_ = Mode.SettingUpAttack;                        
                    }
                    break;
                case Mode.SettingUpAttack:                     
                    fireInterval_ = new TimeSpan(0, 0, 0, 0, 50);
                    currentVector_ = 0;
                    mode_ = Mode.Attacking;
                    break;
                case Mode.Attacking:
                    // One shot is fired per Update at most, and only after more than 50 ms have
                    // passed, so a full sweep takes more than 25 × 50 ms = 1.25 s.
                    fireInterval_ -= gameTime.ElapsedGameTime;
                    if (fireInterval_ < TimeSpan.Zero)
                    {
                        ControllingCreature.Attack(shootingDirectionVectors_[currentVector_]);
                        fireInterval_ = new TimeSpan(0, 0, 0, 0, 50);
                        currentVector_++;
                        // After the shot at index 24 the counter reaches 25 and the tower goes
                        // back to idle, so the index never goes past the list.
                        if (currentVector_ == shootingDirections_)
                        {
                            mode_ = Mode.Idle;
                        }
                    }
                    break;
                default:
                    break;
            }            
        }
                        
        public void HandleInput(ScreenManagement.InputState input)
        {                                    
        }
        #endregion

        /// <summary>
        /// True whenever the selector returns any target for this creature.
        /// </summary>
        private bool TargetsAround()
        {
            return TargetSelector.SelectTarget(ControllingCreature) != null;
        }
    }
}
