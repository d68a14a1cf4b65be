namespace AlroZa.Creatures
{
    using System;
    using System.Collections.Generic;
    using TorteNor;
    using AlroZa.Creatures.Controller;
    using AlroZa.Creatures.Specials;
    using AlroZa.Loader;
    using AlroZa.ScreenComponents;

    using MiroDor;
    using MiroDor.Graphics;

    using Microsoft.Xna.Framework;

    /// <summary>
    /// Duh! This class represents a creature within the game
    /// </summary>
    internal class Creature : CreatureBase
    {
        #region Enumerations

        /// <summary>
        /// Possible controller types informing the creature which controller to use
        /// </summary>
        public enum ControllerType
        {
            /// <summary>
            /// The creature is immobile (usefull especially when prototyping or debugging :)
            /// </summary>
            None = 0,

            /// <summary>
            /// A simple controller that moves direct to the target and attacks melee
            /// </summary>
            DirectMelee = 1,

            /// <summary>
            /// A controller that attacks using a predefined attack pattern
            /// </summary>
            PatternBased,

            /// <summary>
            /// A controller that creates mighty SackGoblins
            /// </summary>
            SackGoblin,

            /// <summary>
            /// Works together with the StandardGamepadController
            /// </summary>
            Gamepad,

            /// <summary>
            /// The controller for the MageTower enemy
            /// </summary>
            MageTower,

            /// <summary>
            /// For the EyeOfAgony creature
            /// </summary>
            FrenzyController,

            /// <summary>
            /// SuicidalBomber
            /// </summary>
            Bomber,

            /// <summary>
            /// For bats!
            /// </summary>
            Bat,

            /// <summary>
            /// ogre
            /// </summary>
            Ogre,

            /// <summary>
            /// To spawn bats...
            /// </summary>
            BatSpawner,

            /// <summary>
            /// Assigned to the special undead creature AND change phase 1
            /// </summary>
            Overlord,

            /// <summary>
            /// To create a decoy
            /// </summary>
            Decoy,
        }

        #endregion



        #region Fields



        /// <summary>
        /// The time point at the last hit
        /// </summary>
        protected double lastHitTimepoint_ = 0;

        /// <summary>
        /// The time point at which the last attack occured
        /// </summary>
        protected double lastAttackTimePoint_ = 0;

        /// <summary>
        /// Represents the weapons
        /// </summary>
        private BattleGear battleGear_;

        /// <summary>
        /// The shield active
        /// </summary>
        protected bool shieldActive_ = false;

   

        /// <summary>
        /// Contains the direction of the current (actual) movement vector of the player
        /// </summary>
        private Vector2 currentMovementVector_;



        /// <summary>
        /// Contains the direction of the movement desired by the creature
        /// </summary>
        protected Vector2 targetMovementVector_;

        /// <summary>
        /// Is a special ready?
        /// </summary>
        private bool setSpecialReadyFlag_ = false;

        /// <summary>
        /// For how long is the flag valid?
        /// </summary>
        private TimeSpan specialReadyFlagCountdown_ = TimeSpan.Zero;



        /// <summary>
        /// Where the weapon is pointed at
        /// </summary>
        protected Vector2 weaponDirection_;

        /// <summary>
        /// The possible power ups dropped on death
        /// </summary>
        private List<int> drops_ = new List<int>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Creature"/> class.
        /// </summary>
        public Creature()
        {
            // Creatures block others by default. Spawn clears this only for the duration of a
            // spawn animation.
            this.isBlocking_ = true;
        }

        #endregion


        #region Creature Type Properties

        /// <summary>
        /// Gets or sets the animation profile.
        /// </summary>
        public AnimationProfile AnimationProfile { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [movement blocked].
        /// </summary>
        /// <value><c>true</c> if [movement blocked]; otherwise, <c>false</c>.</value>
        public bool MovementBlocked { get; set; }

        /// <summary>
        /// Gets or sets the attack pattern.
        /// </summary>
        /// <value>The attack pattern.</value>
        public AttackPattern AttackPattern { get; set; }

        /// <summary>
        /// Gets or sets the battle gear.
        /// </summary>
        /// <value>
        /// The battle gear.
        /// </value>
        public BattleGear BattleGear
        {
            get
            {
                return this.battleGear_;
            }

            set
            {
                this.battleGear_ = value;
            }
        }

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public ICreatureController Controller { get; set; }

        /// <summary>
        /// Gets or sets the default controller type.
        /// </summary>
        public ControllerType DefaultControllerType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Creature"/> is displayed.
        /// </summary>
        public bool Display { get; set; }

        /// <summary>
        /// Gets the list of possible power ups dropped on death
        /// </summary>
        public List<int> Drops
        {
            get
            {
                return this.drops_;
            }
        }

        /// <summary>
        /// Gets or sets the effect profile.
        /// </summary>
        /// <value>
        /// The effect profile.
        /// </value>
        public EffectProfile EffectProfile { get; set; }

        /// <summary>
        /// Gets or sets the equip.
        /// </summary>
        public Weapon EquippedWeapon { get; set; }

        /// <summary>
        /// Gets or sets the flash percentage.
        /// </summary>
        /// <value>
        /// The flash percentage.
        /// </value>
        public double FlashPercentage { get; set; }

        /// <summary>
        /// Indicated if the Gameplaymanager has already sent it off screen
        /// </summary>
        public bool IsOffPlayfield { get; set; }

        /// <summary>
        /// Gets or sets the shield active.
        /// </summary>
        /// <value>The shield active.</value>
        public bool ShieldActive
        {
            get
            {
                return this.shieldActive_;
            }

            set
            {
                this.shieldActive_ = value;
            }
        }

        /// <summary>
        /// Gets or sets the manager.
        /// </summary>
        /// <value>
        /// The manager.
        /// </value>
        public CreatureManager Manager { get; set; }

        /// <summary>
        /// Gets or sets the master.
        /// </summary>
        /// <value>
        /// The master.
        /// </value>
        public Creature Master { get; set; }

        /// <summary>
        /// Gets or sets the minion.
        /// </summary>
        /// <value>
        /// The minion.
        /// </value>
        public Creature Minion { get; set; }
       
        /// <summary>
        /// Gets the current movement vector.
        /// </summary>
        public Vector2 CurrentMovementVector
        {
            get
            {
                return this.currentMovementVector_;
            }
        }

        /// <summary>
        /// Gets or sets the movement vector.
        /// </summary>
        public Vector2 TargetMovementVector
        {
            get
            {
                return this.targetMovementVector_;
            }

            set
            {
                this.targetMovementVector_ = value;
            }
        }

        /// <summary>
        /// Gets or sets the special.
        /// </summary>
        /// <value>
        /// The special.
        /// </value>
        public Special Special { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [special ready flag].
        /// </summary>
        /// <value><c>true</c> if [special ready flag]; otherwise, <c>false</c>.</value>
        public bool SpecialReadyFlag { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [low health warning].
        /// </summary>
        /// <value><c>true</c> if [low health warning]; otherwise, <c>false</c>.</value>
        public bool LowHealthWarning { get; set; }

        /// <summary>
        /// Gets or sets the weapon orientation.
        /// </summary>
        /// <value>
        /// The weapon orientation.
        /// </value>
        public Vector2 WeaponDirection
        {
            get
            {
                return this.weaponDirection_;
            }

            set
            {
                this.weaponDirection_ = value;
            }
        }


        /// <summary>
        /// Gets or sets the time to hit.
        /// </summary>
        /// <value>The time to hit.</value>
        public int TimeToHit { get; set; }

        /// <summary>
        /// Gets or sets the equipment position offset.
        /// </summary>
        public Vector2 WeaponOffset { get; set; }

        /// <summary>
        /// Gets or sets the player.
        /// </summary>
        /// <value>
        /// The player.
        /// </value>
        public Player Player { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Clones from a creature
        /// </summary>
        /// <param name="toClone">To clone.</param>
        public void CloneFrom(Creature toClone)
        {
            // call the basic object's method first
            base.CloneFrom(toClone);

            this.AnimationProfile = toClone.AnimationProfile;
            this.AttackPattern = toClone.AttackPattern;
            this.EffectProfile = toClone.EffectProfile;
            this.IsBoss = toClone.IsBoss;
            // A pooled creature freed while waiting off the playfield must not keep the flag.
            this.IsOffPlayfield = toClone.IsOffPlayfield;

            // clone the equipment
            if (toClone.EquippedWeapon != null)
            {
                // The weapon is copied, not shared, and its owner points to the clone so that its
                // damage and shots are attributed to the clone.
                this.EquippedWeapon = new Weapon(toClone.EquippedWeapon);
                this.EquippedWeapon.Owner = this;
                this.WeaponOffset = toClone.WeaponOffset;
                // The offset is kept both on the creature and on the weapon copy.
                this.EquippedWeapon.PositionOffset = toClone.WeaponOffset;
            }

            this.DefaultControllerType = toClone.DefaultControllerType;

            // the drops
            this.drops_ = new List<int>();
            foreach (int drop in toClone.Drops)
            {
                // A fresh list, so changes to one creature's drops never affect its template.
                this.Drops.Add(drop);
            }

            // Movement is reset so that a clone never inherits its template's motion.
            this.currentMovementVector_ = Vector2.Zero;
            this.targetMovementVector_ = Vector2.Zero;

            // set the controller *after* everything has been set up!
            this.SetController(this.DefaultControllerType);

            // light up!
            ((ILightSource)this).Color = ((ILightSource)toClone).Color;
            ((ILightSource)this).Radius = ((ILightSource)toClone).Radius;
            ((ILightSource)this).MaxRadius = ((ILightSource)toClone).MaxRadius;

            // initially, we can check for the special flag...
            this.setSpecialReadyFlag_ = true;

            // make sure that we have the right animation
            this.SetupAnimation();
        }

        /// <summary>
        /// Updates the light sources (because we do not need to do it every game update)
        /// </summary>
        /// <param name="gameTime">The elapsed game time.</param>
        public override void LightUpdate(GameTime gameTime)
        {
            base.LightUpdate(gameTime);

            // update the controller
            if (this.Controller != null)
            {
                // The controller runs, then the creature advances by its current movement vector.
                // That step has no collision or playfield check; Update applies those separately.
                this.Controller.Update(gameTime);
            }

            // move according to the gamepad input
            this.position_ += this.CurrentMovementVector * this.Attributes.Speed;            
        }

        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Update(GameTime gameTime)
        {
            // special treatment when in dying state
            if (this.state_ == CreatureState.Dying)
            {
                // A dying creature gets no updates here at all: no controller, regeneration,
                // movement or flash. There is no dying animation, so it ends Dead and switched off.
                this.state_ = CreatureState.Dead;
                this.active_ = false;
                return;
            }

            #region special stuff
            // check whether the special ready flag is still valid
            if (this.SpecialReadyFlag)
            {
                this.specialReadyFlagCountdown_ -= gameTime.ElapsedGameTime;

                // The ready flag lasts at most the 7.5 s countdown set in RegainMana. It also
                // drops as soon as mana falls below 80 % of MaxMana. With MaxMana 100 that is
                // below 80.
                if (this.specialReadyFlagCountdown_ < TimeSpan.Zero || this.Attributes.Mana < (this.Attributes.MaxMana * Constants.PercentageManaCostSpecial))
                {
                    // enough time has passed or we do not have enough mana anymore
                    this.SpecialReadyFlag = false;
                }
            }

            // Dropping below the threshold re-arms the one-shot trigger. The next time RegainMana
            // crosses 80 % it raises SpecialReadyFlag again, so the flag is raised once per
            // crossing, not every frame spent above it.
            if (this.Attributes.Mana < (this.Attributes.MaxMana * Constants.PercentageManaCostSpecial))
            {
                this.setSpecialReadyFlag_ = true;
            }
            #endregion

            // update the controller
            if (this.Controller != null)
            {
                // The controller runs after the special flag has been refreshed, so it sees this
                // frame's SpecialReadyFlag when deciding to call ActivateSpecial.
                this.Controller.Update(gameTime);
            }

            // regenerate the character's health and mana
            this.Heal(this.Attributes.LifeRegenerationRate, false);
            // Regeneration is applied once per update call, so the rates are amounts per frame,
            // not per second.
            this.RegainMana(this.Attributes.ManaRechargeRate, false);

            // move the player according to the left stick
            this.Move();

            // keep the creature within the playfield
            this.CheckPosition();

            // update the animation...
            this.SetupAnimation();

            // this is just a simulation of a hit flash on the camera...
            double time = gameTime.TotalGameTime.TotalMilliseconds - this.lastHitTimepoint_;

            // The hit flash fades linearly over 300 ms from lastHitTimepoint_. 150 ms after a hit
            // gives 1.0 - 0.5 = 0.5, and from 300 ms on it stays at 0.
            this.FlashPercentage = Math.Max(0.0, 1.0 - (time / Constants.FlashTime));

            // that's simple...
            if (this.shieldActive_)
            {
                // TotalSeconds * 10 counts tenths of a second, and every even tenth forces the
                // flash to full. An active shield therefore blinks on for 100 ms and off for 100
                // ms, overriding the hit fade.
                if ((int)(gameTime.TotalGameTime.TotalSeconds * 10) % 2 == 0)
                {
                    this.FlashPercentage = 1.0f;
                }
            }

            // escaped?
            if (this.state_ == CreatureState.Escaped)
            {
                // An escaped creature is switched off and marked Dying in the same
                // frame. Base.Update is skipped from now on, and later updates return at the top.
                this.active_ = false;
                this.state_ = CreatureState.Dying;
            }

            // if the critter is NOT dying, it can be updated.
            if (this.state_ != CreatureState.Dying)
            {
                // invoke the base class' method!
                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Moves this instance.
        /// </summary>
        private void Move()
        {
            // MovementBlocked only reports this frame's result. Avoid sets it, and a successful
            // trample clears it again.
            this.MovementBlocked = false;

            if (!this.CanMove())
            {
                return;
            }           

            // we need to remember what direction we moved in to let other processes know how to proceed
            // the target movement vector...
            if (this.TargetMovementVector == Vector2.Zero && this.State != CreatureState.Attacking)
            {
                // we don't do anything...
                this.state_ = CreatureState.Idle;
                // With no target direction the creature stands, unless it is attacking. An attack
                // with no target direction falls through the next check and leaves position and
                // state untouched.
                return;
            }

            if (this.TargetMovementVector != Vector2.Zero && this.CanMove())
            {
                // a new movement command has been issued!
                this.currentMovementVector_ = this.TargetMovementVector;
                // the new position WITH potential collision. if the creature is flying, we do not care...
                Vector2 newPosition = this.position_ + (this.CurrentMovementVector * this.Attributes.Speed);
                GameObject collidingObject = null;

                // check whether the creature is trampling or not...
                if (this.Attributes.Trampling)
                {
                    // Trampling creatures test collisions against bounding rectangles; all others
                    // use the circle test.
                    collidingObject = this.GetCollidingObject(newPosition, true);
                }
                else
                {
                    collidingObject = this.GetCollidingObject(newPosition, false);
                }

                // if the creature is FLYING, we do not have to care about a a collision obviously
                bool willMove = this.Attributes.Flying || collidingObject == null || collidingObject == this;

                // creature is allowed to move?
                if (willMove)
                {
                    // no collision detected says us that it's fair to move over...
                    position_.X = newPosition.X;
                    position_.Y = newPosition.Y;
                }

                // there IS a collission still...
                if (collidingObject != null && collidingObject != this)
                {
                    // Flying creatures pass through everything. On overlap with an enemy creature
                    // they deal their weapon's base damage on every frame of contact.
                    if (this.Attributes.Flying && collidingObject.Team != this.Team)
                    {
                        // we are flying and run into an enemy, so let's crush it with our might!
                        Creature pCreature = collidingObject as Creature;
                        if (pCreature != null)
                        {
                            pCreature.TakeDamage(this, this.EquippedWeapon.BaseDamage, orientation_);
                        }
                    }
                    else if (this.Attributes.Flying == false)
                    {
                        // let's try to avoid a collision rather that sucking against the object
                        this.Avoid(collidingObject);
                    }
                }

                #region update the movement commands
                // we do NOT need to update the animation IF we are performing some sort of attack, obviously...
                if (this.state_ != CreatureState.Walking &&
                    this.state_ != CreatureState.Escaping &&
                    this.state_ != CreatureState.Flying)
                {
                    // Any state other than Walking, Escaping or Flying is replaced here. Escaping
                    // is kept so that CheckPosition still treats the creature as escaping.
                    this.state_ = this.Attributes.Flying ? CreatureState.Flying : CreatureState.Walking;
                }
                #endregion
            }
        }

        /// <summary>
        /// Avoids the specified colliding object.
        /// </summary>
        /// <param name="collidingObject">The colliding object.</param>
        private void Avoid(GameObject collidingObject)
        {
            this.MovementBlocked = true;
            Vector2 displacement = Vector2.Zero;

            if (!this.Attributes.Trampling)
            {
                // we are not trampling, so try to dodge it...
                displacement = this.DodgeGameObject(collidingObject);
            }

            // A non-zero displacement means the dodge succeeded. No push happens then, and
            // MovementBlocked stays set.
            if (displacement != Vector2.Zero)
            {
                this.position_.X += displacement.X;
                this.position_.Y += displacement.Y;
            }
            else
            {
                // was not possible to dodge, so push it away...
                this.PushGameObject(collidingObject);
                
                // we might be able to trample
                if (this.Attributes.Trampling && !collidingObject.IsStationary)
                {
                    // A trampler walks on through a movable obstacle after pushing it. It then
                    // shoves nearby creatures away within half its own bounding width.
                    this.position_ += this.currentMovementVector_ * this.Attributes.Speed;

                    // we want to repel surrounding creatures
                    CollisionDetection.PushCreaturesAway(GameObject.CreaturesAround, this.position_, this.boundingBox_.Width / 2, 10);
                    this.MovementBlocked = false;
                }
            }
        }

        /// <summary>
        /// Dodges the game object.
        /// </summary>
        /// <param name="objectToDodge">The object to dodge.</param>
        /// <returns>Vector2.</returns>
        private Vector2 DodgeGameObject(GameObject objectToDodge)
        {
            Vector2 movementOrthogonal;
            // The sidestep is the target direction turned a quarter turn, (x, y) becoming (-y, x).
            // A target of (1, 0) gives (0, 1). Its length equals the target's length, so the
            // sidestep is as long as one unscaled step.
            movementOrthogonal = new Vector2(-(this.targetMovementVector_.Y), this.targetMovementVector_.X);

            GameObject collidingObject = this.GetCollidingObject(this.position_ + movementOrthogonal, false);

            if (collidingObject == null || collidingObject == this)
            {
                position_.X += movementOrthogonal.X;
                position_.Y += movementOrthogonal.Y;
            }
            else
            {
                movementOrthogonal.X *= -1.0f;
                movementOrthogonal.Y *= -1.0f;
            }

            // If the first side was free, the creature has already moved one sidestep, and this
            // probe looks one more sidestep further along the same side. If the first side was
            // blocked, the vector was flipped and this probes the opposite side from the unmoved
            // position.
            collidingObject = this.GetCollidingObject(this.position_ + movementOrthogonal, false);

            // Only null counts as free here; finding this creature itself is not accepted as it is
            // in the first probe. The vector returned is added again by Avoid. A successful
            // first-side dodge of (0, 1) therefore moves the creature (0, 2) in total.
            if (collidingObject == null)
            {
                return movementOrthogonal;
            }

            return Vector2.Zero;
        }

        /// <summary>
        /// Pushes another game object away.
        /// </summary>
        /// <param name="collidingGameObject">The colliding game object.</param>
        private void PushGameObject(GameObject collidingGameObject)
        {
            int otherSize = (collidingGameObject.BoundingBox.Width * collidingGameObject.BoundingBox.Height);
            int thisSize = (this.BoundingBox.Width * this.BoundingBox.Height);
            // Ratio is the other object's bounding-box area over this creature's. Other 20x20 =
            // 400 and own 40x40 = 1600 gives ratio 0.25.
            float ratio = otherSize / (float)thisSize;

            // Force is the inverse ratio scaled by 1.5 and truncated. Ratio 0.25 gives (int)6.0 =
            // 6, and any ratio from 1.0 up to 1.25 gives 1.
            int forceToApply = (int)(1.5f * (1.0f / ratio));

            //// does the other object weight MORE than we do? 
            if (ratio < Constants.MaxPushableSizeDifferenceFactor && !collidingGameObject.IsStationary)
            {
                // push it away
                collidingGameObject.PushTowards(this.targetMovementVector_, forceToApply);
            }
            else
            {
                // give up BUT attract the creature a little bit...
                forceToApply = (this.BoundingBox.Width + this.BoundingBox.Height) / 8;
                // Objects at least 1.25 times this creature's area, or stationary ones, are not
                // pushed. The creature is nudged back against its own target direction instead, by
                // (width + height) / 8 in integer division. A 40x40 creature gets 80 / 8 = 10.
                this.PushTowards(-this.targetMovementVector_, forceToApply);
            }
        }

        /// <summary>
        /// Activates the special weapon.
        /// </summary>
        public void ActivateSpecial()
        {
            if (this.CanCastSpecial())
            {
                // disable
                this.SpecialReadyFlag = false;

                this.state_ = CreatureState.Casting;
                // The state goes to Casting first, so CanCastSpecial and Attack refuse while the
                // cast animation plays. The end callback returns the creature to Idle.
                this.Animation.CloneFrom(AnimationLoader.GetAnimationModel(this.AnimationProfile.SpecialAnimation));

                // the callback will make the creature "fire" the special stuff
                this.Animation.FrameCallbacks.Add(this.AnimationProfile.SpecialFrame, this.FireSpecial);

                // after a while the player can move again
                this.Animation.CallbackFunction = delegate(Animation a)
                    {
                        this.state_ = CreatureState.Idle;
                    };

                this.PlaySound(this.SoundSet + "-special", position_);
            }
        }

        /// <summary>
        /// Determines whether this instance [can cast special].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can cast special]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanCastSpecial()
        {
            // Casting needs a movement or standing state and at least 80 % of MaxMana, the same
            // threshold used by the ready flag.
            return (this.state_ == CreatureState.Walking || this.state_ == CreatureState.Idle || this.state_ == CreatureState.Flying) && this.Attributes.Mana >= (this.Attributes.MaxMana * Constants.PercentageManaCostSpecial);
        }

        /// <summary>
        /// Fires the special.
        /// </summary>
        /// <param name="a">The animation to trigger during the callback</param>
        private void FireSpecial(Animation a)
        {
            if (this.Special != null)
            {
                this.Special.Trigger(this.position_, this.orientation_);
                // Mana is spent only when the special actually fires at SpecialFrame, and only if
                // a Special is set. With MaxMana 100 this subtracts 80 from 80 or more.
                this.Attributes.Mana -= this.Attributes.MaxMana * Constants.PercentageManaCostSpecial;
            }
        }

        /// <summary>
        /// Gets the colliding object.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="checkRectangle">true, if only the bounding rectangle shall be used for collision detection; else, if a circle test shall be performed</param>
        /// <returns>GameObject.</returns>
        private GameObject GetCollidingObject(Vector2 position, bool checkRectangle)
        {
            // Creatures are checked first, and a colliding creature takes precedence over any
            // playfield game object at the same position.
            GameObject pObject = CollisionDetection.GetCollidingCreature(this.Manager.Creatures, this, position, false, checkRectangle);
            if (pObject == null)
            {
                pObject = Playfield.GameObjectManager.GetCollidingGameObject(this, position);
            }

            return pObject;
        }

        /// <summary>
        /// Initiates an attack with the currently equiped weapon...
        /// </summary>
        public virtual bool Attack()
        {
            return this.Attack(this.orientation_);
        }

        /// <summary>
        /// Attacks the specified direction.
        /// </summary>
        /// <param name="direction">The direction.</param>
        public virtual bool Attack(Vector2 direction)
        {
            //check if there is an equipped weapon, if the player is already attacking and if the weapon's attack rate has been reached
            if (this.EquippedWeapon == null || this.State == CreatureState.Spawning || this.State == CreatureState.Attacking || this.State == CreatureState.Escaped || this.State == CreatureState.Dying || this.State == CreatureState.Casting)
            {
                return false;
            }

            // if there IS an attack rate and it has not elapsed yet => return
            if ((this.lastAttackTimePoint_ != 0) && (GameState.GameTime.TotalGameTime.TotalMilliseconds - this.lastAttackTimePoint_ <= 1000.0f / this.Attributes.AttackRate))
            {
                // The cooldown is 1000 / AttackRate ms measured from the last accepted attack. An
                // AttackRate of 2 allows one attack every 500 ms. A time point of 0 means no
                // attack yet, so the first attack is never delayed.
                return false;
            }

            // remember the time
            this.lastAttackTimePoint_ = GameState.GameTime.TotalGameTime.TotalMilliseconds;

            // fire projectile or thrust with melee...
            if (this.EquippedWeapon.Type == WeaponType.Ranged)
            {
                this.FireProjectile(direction);
            }
            else if (this.EquippedWeapon.Type == WeaponType.Melee)
            {
                this.Thrust();
            }

            // True only means the attack was accepted and the cooldown restarted. A weapon type
            // that is neither Ranged nor Melee starts the cooldown without doing anything.
            return true;
        }

        /// <summary>
        /// Kills the creature
        /// </summary>
        public override void Kill()
        {
            // Kill deals damage equal to the current life, plus what an active shield takes off,
            // with no source and a zero direction. Atan2(0, 0) yields 0, so the death effect angle
            // is 0.
            this.TakeDamage(null, (int)Math.Ceiling(this.Attributes.Life) + (this.shieldActive_ ? Constants.ShieldAbsorption : 0), Vector2.Zero);
        }

        /// <summary>
        /// Eventually forwards a message to the master of the minion killed the creature.
        /// </summary>
        /// <param name="creature">The creature.</param>
        public override void KilledCreature(CreatureBase creature)
        {
            if (this.Master != null)
            {
                // Kills made by a minion are credited up the Master chain. A creature without a
                // master records nothing here.
                this.Master.KilledCreature(creature);
            }
        }

        /// <summary>
        /// Fires the projectile.
        /// </summary>
        protected void FireProjectile(Vector2 direction)
        {
            // The direction is stored because the delayed launch callback receives only the
            // Animation.
            this.weaponDirection_ = direction;

            if (this.AnimationProfile.AttackAnimation != 0)
            {
                this.Animation.CloneFrom(AnimationLoader.GetAnimationModel(this.AnimationProfile.AttackAnimation));

                // fire the projectile also at the given time-point
                this.Animation.FrameCallbacks.Add(this.AnimationProfile.HitFrame, this.LaunchProjectiles);

                this.Animation.CallbackFunction = delegate(Animation a)
                {
                    this.state_ = CreatureState.Idle;
                };

                // now we do the attack pose...
                this.state_ = CreatureState.Attacking;
            }
            else
            {
                // Without an attack animation the projectiles leave at once and the state is not
                // changed to Attacking.
                this.LaunchProjectiles((Animation)null);
            }
        }

        /// <summary>
        /// For throwing projectiles after an animation...
        /// </summary>
        /// <param name="a"></param>
        protected virtual void LaunchProjectiles(Animation a)
        {
            if (this.EquippedWeapon != null)
            {
                this.LaunchProjectiles(this.weaponDirection_);
            }
        }

        /// <summary>
        /// Launches the projectiles.
        /// </summary>
        /// <param name="direction">The direction.</param>
        protected virtual void LaunchProjectiles(Vector2 direction)
        {
            if (this.EquippedWeapon != null && this.EquippedWeapon.Shoot(direction) == true)
            {
                // The arrow sound plays only when Shoot reports that something was fired.
                this.PlaySound("arrow", position_);
            }            
        }

        /// <summary>
        /// Lets the player thrust with the weapon
        /// </summary>
        protected void Thrust()
        {
            // setup the animation
            this.Animation.CloneFrom(AnimationLoader.GetAnimationModel(this.AnimationProfile.AttackAnimation));

            // check whether the weapon makes contact
            this.Animation.FrameCallbacks.Add(this.AnimationProfile.HitFrame, this.WeaponHits);

            // after the animation the player may start moving again
            this.Animation.CallbackFunction = delegate(Animation a)
                {
                    this.state_ = CreatureState.Idle;
                };

            // we are attacking...
            this.state_ = CreatureState.Attacking;
        }

        /// <summary>
        /// Hits with the weapon.
        /// </summary>
        /// <param name="a">The animation.</param>
        private void WeaponHits(Animation a)
        {
            Vector2 weaponImpact = this.GetWeaponImpactPosition();
            // The damage sphere is moved to the reach point before dealing damage, so hits land
            // where the weapon tip is at the hit frame.
            this.EquippedWeapon.DamageSphere.Position = weaponImpact;
            this.EquippedWeapon.DamageSphere.DealDamage(weaponImpact, this.orientation_);

            if (!string.IsNullOrEmpty(this.SoundSet))
            {
                this.PlaySound(this.SoundSet + "-impact", position_);
            }
        }

        /// <summary>
        /// Game object was hit by another object.
        /// </summary>
        /// <param name="source">The game objectn that caused the hit...</param>
        /// <param name="amount">The amount of damage taken</param>
        /// <param name="direction">The direction.</param>
        public override void TakeDamage(CreatureBase source, int amount, Vector2 direction)
        {
            // if we left the playfield already, talking about damage, etc. is simply ridiculous.
            if (this.IsOffPlayfield)
            {
                // Off-playfield creatures ignore damage completely: no life loss, no flash and no
                // sound.
                return;
            }

            // too less damage with this power up activated...
            if (this.shieldActive_)
            {
                // The shield subtracts a flat 200 before the base class applies the damage. A hit
                // of 150 becomes -50 and is passed on unchanged, whatever its sign.
                amount -= Constants.ShieldAbsorption;
            }

            base.TakeDamage(source, amount, direction);

            // for the screen flash
            this.lastHitTimepoint_ = GameState.GameTime.TotalGameTime.TotalMilliseconds;
           
            // The hit particle effect is spawned only if the creature survived. Its position is
            // half the bounding width along the hit direction.
            if (this.Attributes.Life > 0)
            {
                // where does the impact come from? korrekt!
                float impactAngleInRadians = (float)Math.Atan2(direction.Y, direction.X);

                // make sure that the objects are rotated correctly...
                float impactAngleInDegrees = MathHelper.ToDegrees(impactAngleInRadians);

                if (this.EffectProfile.HitEffect != null && this.EffectProfile.HitEffect != string.Empty)
                {
                    GameObject.ParticleMultiSystem.AddParticles(this.EffectProfile.HitEffect, this.Position + (direction * this.boundingBox_.Width / 2.0f), Vector2.Zero, impactAngleInDegrees, false);
                }
            }

            // The takes-hit sound plays whether or not the hit was lethal.
            this.PlaySound(this.SoundSet + "-takeshit", position_);
        }

        /// <summary>
        /// Fully heals this instance.
        /// </summary>
        public void Heal()
        {
            this.Heal(this.Attributes.MaxLife, false);
        }

        /// <summary>
        /// Heals the character by a certain amount.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="showAnimation">if set to <c>true</c> [show animation].</param>
        public void Heal(float amount, bool showAnimation)
        {
            this.Attributes.Life += amount;
            // Life is capped at MaxLife. Full healing passes MaxLife itself, so it always ends
            // exactly at the cap.
            this.Attributes.Life = Math.Min(this.Attributes.Life, this.Attributes.MaxLife);

            // is energy OK again?
            if (this.Attributes.Life > (Constants.HealthWarningUpperThreshold * this.Attributes.MaxLife))
            {
                // The warning is cleared above 25 % of MaxLife, which is 50 for a MaxLife of 200.
                // It is never set in this class.
                this.LowHealthWarning = false;
            }
        }

        /// <summary>
        /// Drains the mana by the given amount.
        /// </summary>
        /// <param name="amount">The amount.</param>
        public bool DrainMana(float amount)
        {
            if (this.Attributes.Mana < amount)
            {
                // Insufficient mana leaves mana untouched and reports failure; partial drains do
                // not happen.
                return false;
            }

            this.Attributes.Mana -= amount;
            return true;
        }

        /// <summary>
        /// Regains the mana by the given amount.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <param name="showAnimation">if set to <c>true</c> [show animation].</param>
        public void RegainMana(float amount, bool showAnimation)
        {
            // Mana at or above MaxMana skips regeneration and the ready-flag check entirely. Mana
            // is capped at MaxMana.
            if (this.Attributes.Mana < this.Attributes.MaxMana)
            {
                this.Attributes.Mana += amount;
                this.Attributes.Mana = Math.Min(this.Attributes.Mana, this.Attributes.MaxMana);

                // check whether a special flag needs to be set
                if (this.Attributes.Mana >= (this.Attributes.MaxMana * Constants.PercentageManaCostSpecial) && this.setSpecialReadyFlag_)
                {
                    // Only the first regain that reaches 80 % while armed raises the flag. It
                    // disarms itself until mana dips below the threshold again in Update.
                    this.SpecialReadyFlag = true;
                    this.setSpecialReadyFlag_ = false;

                    // 7.5 seconds are left...
                    this.specialReadyFlagCountdown_ = new TimeSpan(0, 0, 0, 0, Constants.SpecialReadyFlagSignalTime);
                }
            }
        }

        /// <summary>
        /// Gets the weapon impact position.
        /// </summary>
        /// <returns>Vector2.</returns>
        public Vector2 GetWeaponImpactPosition()
        {
            // With a unit orientation of (0, -1) and Reach 30, the impact point is 30 units above
            // the creature.
            return this.position_ + (this.orientation_ * this.EquippedWeapon.Reach);
        }

        /// <summary>
        /// This game object is dying!
        /// </summary>
        /// <param name="direction">The killing stroke's direction</param>
        public override void Die(Vector2 direction)
        {
            // The base death handling runs first. The effects, the unlinking from the master and
            // the drop follow it.
            base.Die(direction);

            // where does the impact come from? korrekt!
            float deathAngleInRadians = (float)Math.Atan2(direction.Y, direction.X);

            // make sure that the objects are rotated correctly...
            float deathAngleInDegrees = MathHelper.ToDegrees(deathAngleInRadians);

            if (!string.IsNullOrEmpty(this.EffectProfile.DieEffect))
            {
                GameObject.ParticleMultiSystem.AddParticles(this.EffectProfile.DieEffect, this.Position, Vector2.Zero, deathAngleInDegrees, false);
            }
            
            if (this.SoundSet != null && this.SoundSet != string.Empty)
            {
                this.PlaySound(this.SoundSet + "-splatter", this.Position);
            }

            // remove the "wander" power up
            MagneticPowerUp.RemoveTargetCreature(this);

            // unsubscribe using the master routine...
            if (this.Master != null)
            {
                // This unlinks the minion from its master so the master no longer refers to a dead
                // creature.
                this.Master.Minion = null;
            }

            this.DropSomething();
        }

        /// <summary>
        /// Spawns this instance.
        /// </summary>
        public override void Spawn()
        {
            if (this.AnimationProfile.SpawnAnimation != 0)
            {
                // create a random orientation...
                double orientation = BpRandom.GetRandomDouble(0, Math.PI * 2);
                // The angle becomes a unit vector, with Sin on X and Cos on Y. An angle of 0 gives
                // (0, 1).
                this.orientation_ = new Vector2((float)Math.Sin(orientation), (float)Math.Cos(orientation));
                this.state_ = CreatureState.Spawning;
                // While spawning the creature does not block others and is drawn at order 0. The
                // spawn animation's end callback in SetupAnimation restores both and switches to
                // Idle.
                this.isBlocking_ = false;
                this.AnimationProfile.CurrentDrawOrder = 0;

                if (!string.IsNullOrEmpty(this.EffectProfile.SpawnEffect))
                {
                    GameObject.ParticleMultiSystem.AddParticles(this.EffectProfile.SpawnEffect, this.Position, Vector2.Zero, 0.0f, false);
                }
            }
            else
            {
                // Without a spawn animation the creature is immediately Idle. isBlocking_
                // keeps the true value set by the constructor.
                this.state_ = CreatureState.Idle;
            }

            this.SetupAnimation();

            if (!string.IsNullOrEmpty(this.SoundSet))
            {
                this.PlaySound(this.SoundSet + "-appears", this.position_);
            }
        }

        /// <summary>
        /// drops power ups!
        /// </summary>
        private void DropSomething()
        {
            if (this.Drops.Count > 0)
            {
                // we are a little bit more tricky...
                PowerUp toDrop = PowerUpLoader.GetRandomSignature(this.Drops);
                // With a drop list, exactly one power-up picked from that list is always dropped.
                Playfield.PowerUpManager.AddObject(toDrop, this.position_);
            }
            else
            {
                // nothing to drop here but maybe we can a have coin... or a heart, or mana...
                if (BpRandom.GetRandomFloat() < Constants.OrbDropProbability)
                {
                    // Without a drop list there is a 3 % chance of one power-up picked from this
                    // fixed pair of signatures.
                    PowerUp toDrop = PowerUpLoader.GetRandomSignature(new List<int>() { 30, 31 });
                    Playfield.PowerUpManager.AddObject(toDrop, this.position_);
                }
            }
        }

        /// <summary>
        /// Moan for the player...
        /// </summary>
        public void Moan()
        {
            if (!string.IsNullOrEmpty(this.SoundSet))
            {
                this.PlaySound(this.SoundSet + "-moan", this.position_);
            }
        }

        /// <summary>
        /// Plays the ouch sound
        /// </summary>
        public void Ouch()
        {
            this.PlaySound(this.SoundSet + "-ouch", this.position_);
        }

        /// <summary>
        /// Plays the stomp sound.
        /// </summary>
        /// <param name="a">Animation a.</param>
        public void Stomp(Animation a)
        {
            this.PlaySound(this.SoundSet + "-stomp", this.position_);
        }

        /// <summary>
        /// Sets up the animation.
        /// </summary>
        public virtual void SetupAnimation()
        {
            if (this.Animation == null)
            {
                this.Animation = new Animation();
                this.Animation.CloneFrom(AnimationLoader.GetAnimationModel(this.AnimationProfile.IdleAnimation));
            }

            // The animation is re-cloned only when its Id differs. SetupAnimation runs every
            // update, and re-cloning each time would restart the animation and drop its callbacks.
            if (this.State == CreatureState.Idle && this.Animation.Id != this.AnimationProfile.IdleAnimation)
            {
                this.Animation.CloneFrom(AnimationLoader.GetAnimationModel(this.AnimationProfile.IdleAnimation));
            }

            if (this.State == CreatureState.Walking || this.state_ == CreatureState.Flying || this.state_ == CreatureState.Escaping)
            {
                // if we are walking, the legs need to move accordingly; since the player's sprites face to the top, assume that 1px = 1° one orientation...
                if (this.Animation.Id != this.AnimationProfile.WalkingAnimation)
                {
                    this.Animation.CloneFrom(AnimationLoader.GetAnimationModel(this.AnimationProfile.WalkingAnimation));

                    // set the stomp callbacks...
                    foreach (byte frameNumber in this.AnimationProfile.StompFrames)
                    {
                        // Stomp callbacks are attached only when the walking animation is freshly
                        // cloned, so each stomp frame gets exactly one callback.
                        this.Animation.FrameCallbacks.Add(frameNumber, this.Stomp);
                    }
                }

                // the lower the speed, the longer the animation
                float ratio = Constants.WalkingSpeedAnimationFactor / (this.Attributes.Speed * this.currentMovementVector_.Length());
                // Frame duration is 750 * 0.6 / (Speed * movement length), with a floor of 100 ms.
                // Speed 3 with a unit vector gives 450 / 3 = 150 ms. Speed 6 gives 75, which is
                // raised to 100.
                this.Animation.FrameDuration = (int)(Constants.WalkingAnimationBaseDuration * ratio);
                this.Animation.FrameDuration = Math.Max(this.Animation.FrameDuration, Constants.WalkingAnimationMinDuration);
            }
            else if (this.State == CreatureState.Spawning && this.Animation.Id != this.AnimationProfile.SpawnAnimation)
            {
                // idle has to change as well...
                this.Animation.CloneFrom(AnimationLoader.GetAnimationModel(this.AnimationProfile.SpawnAnimation));
                this.Animation.CallbackFunction = delegate(Animation a)
                    {
                        state_ = CreatureState.Idle;
                        // This is the only place that re-enables blocking after Spawn cleared it.
                        // If the spawn animation never completes, the creature stays non-blocking.
                        this.isBlocking_ = true;
                        this.AnimationProfile.CurrentDrawOrder = this.AnimationProfile.DrawOrder;
                    };
            }
        }

        /// <summary>
        /// Checks whether the target critter is currently within the boundaries of the valid playfield...
        /// </summary>
        protected virtual void CheckPosition()
        {
            if (this.state_ == CreatureState.Escaping)
            {
                bool isOutside, isLeftOptionalArea;
                Playfield.CheckPosition(this.Position, out isOutside, out isLeftOptionalArea);
                // While escaping, Escaped() is called as soon as Playfield.CheckPosition reports
                // the position as not outside.
                if (!isOutside)
                {
                    this.Escaped();
                }
            }

            // it is still within the playfield, but what about its coordinates?
            if (this.position_.X < 0)
            {
                // The position is always clamped to the rectangle 0..Playfield.Width by
                // 0..Playfield.Height, including while escaping.
                this.position_.X = 0;
            }
            else if (this.position_.X > Playfield.Width)
            {
                this.position_.X = Playfield.Width;
            }

            if (this.position_.Y < 0)
            {
                this.position_.Y = 0;
            }
            else if (this.position_.Y > Playfield.Height)
            {
                this.position_.Y = Playfield.Height;
            }
        }

        /// <summary>
        /// Sets the targets.
        /// </summary>
        /// <param name="targets">The targets.</param>
        public void SetTargets(List<CreatureBase> targets)
        {
            if (this.Controller != null && this.Controller.TargetSelector != null)
            {
                // Targets are only passed on when the controller has a target selector.
                // Controllers without one silently ignore this call.
                this.Controller.TargetSelector.Targets = targets;
            }
        }

        /// <summary>
        /// Sets the controller.
        /// </summary>
        /// <param name="controller">The controller.</param>
        public virtual void SetController(ControllerType controller)
        {
            switch (controller)
            {
                case ControllerType.Gamepad:
                    this.Controller = new StandardGamepadController(this);
                    break;

                case ControllerType.DirectMelee:
                    this.Controller = new DirectMeleeController(this);
                    // Only DirectMelee, PatternBased and MageTower get a NearestTargetSelector
                    // here. The other controllers keep whatever their constructors set.
                    this.Controller.TargetSelector = new NearestTargetSelector();
                    break;

                case ControllerType.PatternBased:
                    this.Controller = new PatternBasedController(this);
                    this.Controller.TargetSelector = new NearestTargetSelector();
                    break;

                case ControllerType.SackGoblin:
                    this.Controller = new SackGoblinController(this);
                    // SackGoblin explicitly has no target selector, so SetTargets has no effect on
                    // it.
                    this.Controller.TargetSelector = null;
                    break;

                case ControllerType.MageTower:
                    this.Controller = new MageTowerController(this);
                    this.Controller.TargetSelector = new NearestTargetSelector();
                    break;

                case ControllerType.FrenzyController:
                    this.Controller = new FrenzyController(this);
                    break;

                case ControllerType.Bomber:
                    this.Controller = new BomberController(this);
                    break;

                case ControllerType.Bat:
                    this.Controller = new BatController(this);
                    break;

                case ControllerType.BatSpawner:
                    this.Controller = new BatSpawnerController(this);
                    break;

                case ControllerType.Ogre:
                    this.Controller = new OgreController(this);
                    break;

                case ControllerType.Decoy:
                    this.Controller = new DecoyController(this);
                    break;

                case ControllerType.Overlord:
                    this.Controller = new UndeadOverlordController(this);
                    break;

                case ControllerType.None:
                    // None removes the controller, so Update and LightUpdate skip controller
                    // updates. An unlisted value leaves the current controller in place.
                    this.Controller = null;
                    break;
            }
        }

        #endregion
    }
}
