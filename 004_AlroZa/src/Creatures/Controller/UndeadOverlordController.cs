/*
 * Drives a boss creature through a per-frame state machine: after Initialize it waits off the
 * playfield for ten seconds, then repeatedly picks a target and either casts its special or
 * charges it, striking once the target is within weapon reach. Update must run every frame. It
 * first counts down the close-combat booster, then advances the current mode. Two temporary boosts
 * change the creature's shared attributes and weapon damage in place. Each Start has a matching
 * Stop that undoes what it changed, and an active flag keeps repeated Start calls from stacking.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;

using AlroZa.Creatures.Specials;

using MiroDor;
using TorteNor;
using ScreenManagement;
#endregion

namespace AlroZa.Creatures.Controller
{
	class UndeadOverlordController : ICreatureController
	{
		private enum Mode
		{
			FarAway,
			ChooseTarget,
			Casting,
			Charge,
			Attacking,
			ClearingPath
		}

		#region private Constants
		/// <summary>
		/// Rolled once per Update while charging, so the longer a charge lasts, the more likely a
		/// speed boost becomes.
		/// </summary>
		private double speedBoostChance_ = 0.015;
		private const float chargeTurningSpeed_ = 0.015f;

		private const float closeCombatTurnBoostValue_ = 0.5f;
		/// <summary>
		/// Multiplies the idle wait after an attack while the close-combat boost is active, for
		/// example 1500 ms becomes 300 ms.
		/// </summary>
		private const float closeCombatAttackRateBoostValue_ = 0.2f;
		private const float closeCombatBoostActivationRadius_ = 150;
		private const short closeCombatDamageBoost_ = 400;
		#endregion

		#region public Attributes
		public Creature ControllingCreature { get; set; }
		
		public ITargetSelector TargetSelector { get; set; }

		public dCreatureControllerFinished CallbackFunction { get; set; }
		#endregion

		#region private Attributes
		private Mode mode_ = Mode.FarAway;
		private Vector2 destination_;
		private Vector2 destinationDirection_;
		private TimeSpan timeStandAround_;
		private TimeSpan timeWaitAfterSpawn_;

		private CreatureBase currentTarget_;

		private float chanceSpecial_ = 0.5f;
		private int castAmount_ = 0;


		private bool speedBoostActive_ = false;
		private float speedBoostValue_ = 0f;
		private float baseInertia_ = 0.96f;
		/// <summary>
		/// Weight of the old destination in UpdateDestination; the speed boost lowers it so the
		/// destination follows the target faster, and StopSpeedBoost restores baseInertia_.
		/// </summary>
		private float inertia_ = 0.95f;

		/// <summary>
		/// A charge ends once the dot product of the direction to the target and the facing drops
		/// below this value; 0.7 corresponds to roughly 45.6 degrees off the facing for a unit
		/// orientation.
		/// </summary>
		private float outOfSightCosine_ = 0.7f;

		private bool closeCombatBoostActive_ = false;
		private TimeSpan closeCombatBoostTimeRemaining_;

		private float inertiaBoostValue_ = 0.0f;

		/// <summary>
		/// Captured in the constructor and restored whenever a mode or boost that overwrote the
		/// turning speed ends.
		/// </summary>
		float baseTurningSpeed_;
		#endregion
		
		#region Constructor
		/// <summary>
		/// Replaces the creature's battle gear and special with an overlord special cast by this
		/// creature, and records its current turning speed as the baseline.
		/// </summary>
		public UndeadOverlordController(Creature creature)
		{
			this.ControllingCreature = creature;
 			this.TargetSelector = new PlayerTargetSelector();
 			creature.BattleGear = new BattleGear(creature);
 			OverlordSpecial specialAttack = new OverlordSpecial();
			specialAttack.Caster = creature;
 			creature.Special = specialAttack;
			this.baseTurningSpeed_ = creature.Attributes.TurningSpeed;
		}
		#endregion
		
		#region Initialization
		public void Initialize(GameTime gameTime)
		{
			this.mode_ = Mode.FarAway;
			this.ControllingCreature.IsOffPlayfield = true;
			// Ten-second delay that the FarAway mode counts down before the creature enters the
			// playfield.
			this.timeWaitAfterSpawn_ = new TimeSpan(0,0,10);
		}
		#endregion
		
		#region Update Logic
		public void Update(GameTime gameTime)
		{
			// Runs before the mode switch so the close-combat boost expires on time whatever mode
			// is active.
			this.UpdateBooster(gameTime);
			

			switch (this.mode_)
			{
				case Mode.FarAway:
					this.timeWaitAfterSpawn_ -= gameTime.ElapsedGameTime;

					if (this.timeWaitAfterSpawn_ < TimeSpan.Zero)
					{
						this.mode_ = Mode.ChooseTarget;
						this.ControllingCreature.IsOffPlayfield = false;
					}
					break;

				// Runs every frame while idle: it stops movement, re-selects the target, faces it
				// and counts down the stand time until ChooseNextAction acts.
				case Mode.ChooseTarget:
					//prepare charge
					this.ControllingCreature.Attributes.TurningSpeed = this.baseTurningSpeed_;
					this.ControllingCreature.TargetMovementVector = Vector2.Zero;
					this.timeStandAround_ -= gameTime.ElapsedGameTime;

					this.currentTarget_ = this.TargetSelector.SelectTarget(ControllingCreature);
					this.StopSpeedBoost();

					if (this.currentTarget_ == null)
						return;

					// Speed tracks the target minus 2, with a floor of 4.5; a target speed of 8
					// gives 6, and a target speed of 5 gives 3, which becomes 4.5.
					float speed = this.currentTarget_.Attributes.Speed - 2f;
					this.ControllingCreature.Attributes.Speed = Math.Max(speed, 4.5f);

					Vector2 directionToTarget = this.currentTarget_.Position - ControllingCreature.Position;
					if (directionToTarget.Length() < closeCombatBoostActivationRadius_)
					{
						this.StartCloseCombatBoost();
					}

					this.ControllingCreature.ChangeOrientation(directionToTarget);
					// Acts only once timeStandAround_ is below zero; until then the mode stays
					// ChooseTarget.
					this.ChooseNextAction();
					break;

				case Mode.Charge:
					// A blocked charge is answered with an attack, and the creature waits in
					// ClearingPath until that attack ends.
					if (this.ControllingCreature.MovementBlocked)
					{
						this.ControllingCreature.Attack();
						this.mode_ = Mode.ClearingPath;
					}

					if (this.currentTarget_ == null)
						return;

					//after time wait for the next or maybe another charge
					if (this.TargetOutOfChargeRange())
					{
						int waitTime = BpRandom.GetRandomInteger(500, 2000);
						this.timeStandAround_ = new TimeSpan(0, 0, 0, 0, waitTime);
						this.mode_ = Mode.ChooseTarget;
					}
					
					// The creature steers toward a smoothed destination, so the distance check
					// below is measured to that point and not to the target itself.
					this.UpdateDestination();
					
					if (BpRandom.GetRandomDouble() < speedBoostChance_)
					{
						this.StartSpeedBoost();
					}

					float distance = (ControllingCreature.Position - destination_).Length();
					bool inAttackDistance = distance < ControllingCreature.EquippedWeapon.Reach;

					if (inAttackDistance)
					{
						this.StopSpeedBoost();
						this.ControllingCreature.Attack();
						this.mode_ = Mode.Attacking;
					}
					else
					{
						MoveTo(destination_);
					}

					break;
				case Mode.Attacking:
					//after the attack is done, idle again
					if (this.ControllingCreature.State != CreatureState.Attacking)
					{
						// Random idle of 500 to 2000 ms, shortened by the close-combat factor when
						// that boost is active.
						int waitTime = BpRandom.GetRandomInteger(500, 2000);
						
						if (this.closeCombatBoostActive_)
							waitTime = (int)(waitTime *closeCombatAttackRateBoostValue_);


						this.timeStandAround_ = new TimeSpan(0, 0, 0, 0, waitTime);
						this.mode_ = Mode.ChooseTarget;
					}
					break;

				case Mode.ClearingPath:
					if (this.ControllingCreature.State != CreatureState.Attacking)
					{
						this.mode_ = Mode.ChooseTarget;
					}
					break;

				case Mode.Casting:
					//after the casting is done, idle again
					if (this.ControllingCreature.State != CreatureState.Casting)
					{
						// A short fixed pause of 250 ms before the next decision after a cast.
						this.timeStandAround_ = new TimeSpan(0, 0, 0, 0, 250);
						this.mode_ = Mode.ChooseTarget;
					}
					break;
			}
		}

		/// <summary>
		/// At most two casts can happen in a row, because castAmount_ must be below 2; a charge
		/// resets the counter. The destination starts at the target's current position so smoothing
		/// begins from there.
		/// </summary>
		private void ChooseNextAction()
		{
			if (this.timeStandAround_ < TimeSpan.Zero)
			{
				if (BpRandom.GetRandomDouble() < this.chanceSpecial_ && this.castAmount_ < 2)
				{
					this.castAmount_++;
					this.ControllingCreature.ActivateSpecial();
					ControllingCreature.Moan();
					this.mode_ = Mode.Casting;
				}
				else
				{
					this.castAmount_ = 0;
					this.destination_ = this.currentTarget_.Position;
					this.mode_ = Mode.Charge;
				}
			}
		}

		/// <summary>
		/// Normalizes the vector to the target and compares its dot product with the creature's
		/// orientation against outOfSightCosine_, which SetupVariables may change per hero class.
		/// </summary>
		private bool TargetOutOfChargeRange()
		{
			Vector2 toTarget = currentTarget_.Position - ControllingCreature.Position;
			toTarget.Normalize();

			bool outOfRange = false;

			if (Vector2.Dot(toTarget, ControllingCreature.Orientation) < outOfSightCosine_)
			{
				outOfRange = true;
			}

			return outOfRange;
		}

		private void UpdateBooster(GameTime gameTime)
		{
			if (this.closeCombatBoostActive_)
			{
				this.closeCombatBoostTimeRemaining_ -= gameTime.ElapsedGameTime;

				if (this.closeCombatBoostTimeRemaining_ < TimeSpan.Zero)
				{
					this.StopCloseCombatBoost();
				}
			}
		}

		/// <summary>
		/// Exponential smoothing toward the target. With inertia 0.96, a destination at (0,0) and a
		/// target at (100,0), the new destination is (4,0). With the Rogue boost (0.96 - 0.135 =
		/// 0.825) it becomes (17.5,0).
		/// </summary>
		private void UpdateDestination()
		{
			Vector2 currentTargetPosition = currentTarget_.Position;
			destination_ = (1f - inertia_) * currentTargetPosition + inertia_ * destination_;
		}

		/// <summary>
		/// When the creature sits exactly on a playfield edge, the returned point moves 150 to 300
		/// units inward on that axis only; X == 0 gives an X between 150 and 300 with Y unchanged.
		/// </summary>
		private Vector2 PickInitialDestination()
		{
			float X = ControllingCreature.Position.X;
			float Y = ControllingCreature.Position.Y;

			Vector2 destination = ControllingCreature.Position;

			if (X == 0)
			{
				destination.X = BpRandom.GetRandomInteger(150, 300);
			}
			else if (X == Playfield.Width)
			{
				destination.X = Playfield.Width - BpRandom.GetRandomInteger(150, 300);
			}
			else if (Y == 0)
			{
				destination.Y = BpRandom.GetRandomInteger(150, 300);
			}
			else if (Y == Playfield.Height)
			{
				destination.Y = Playfield.Height - BpRandom.GetRandomInteger(150, 300);
			}
			else
				destination_ = Playfield.GetRandomFramePosition(150, 300);

			return destination;
		}

		/// <summary>
		/// The early return for a zero vector avoids normalizing a zero-length vector.
		/// </summary>
		private void MoveTo(Vector2 destination)
		{
			this.destinationDirection_ = destination - ControllingCreature.Position;
			// if already at the destination
			if (destinationDirection_ == Vector2.Zero)
			{
				return;
			}
			destinationDirection_.Normalize();

			ControllingCreature.ChangeOrientation(destinationDirection_);
			ControllingCreature.TargetMovementVector = ControllingCreature.Orientation;
		}
		#endregion

		#region Input Handling
		public void HandleInput(InputState input)
		{
		}
		#endregion

		#region Booster Logic	
		/// <summary>
		/// Tunes the boost and decision values by the target hero's class. A non-hero target only
		/// changes speedBoostValue_, and every other field keeps its last value.
		/// </summary>
		private void SetupVariables()
		{
			Hero player = currentTarget_ as Hero;
			if (player != null)
			{
				switch (player.Class)
				{
					case CharacterClass.Gunner:
						speedBoostValue_ = 3.25f;
						inertiaBoostValue_ = 0.05f;
						outOfSightCosine_ = 0.75f;
						chanceSpecial_ = 0.8f;
						break;
					case CharacterClass.Rogue:
						speedBoostValue_ = 5.00f;
						inertiaBoostValue_ = 0.135f;
						outOfSightCosine_ = 0.7f;
						chanceSpecial_ = 0.5f;
						break;
					case CharacterClass.Mage:
						speedBoostValue_ = 3.75f;
						inertiaBoostValue_ = 0.060f;
						outOfSightCosine_ = 0.7f;
						chanceSpecial_ = 0.5f;
						break;
					case CharacterClass.Priestess:
						speedBoostValue_ = 3.75f;
						inertiaBoostValue_ = 0.060f;
						outOfSightCosine_ = 0.7f;
						chanceSpecial_ = 0.5f;
						break;
				}
			}
			else
			{
				speedBoostValue_ = 4.5f;
			}
		}

		/// <summary>
		/// Turning speed is set absolutely to chargeTurningSpeed_ and animation frames run twice as
		/// fast. Inertia drops by the class value, for example a Gunner gets 0.96 - 0.05 = 0.91.
		/// </summary>
		public void StartSpeedBoost()
		{
			if (this.speedBoostActive_)
				return;

			this.speedBoostActive_ = true;

			this.SetupVariables();

			this.ControllingCreature.Attributes.Speed += this.speedBoostValue_;

			this.inertia_ = baseInertia_ - inertiaBoostValue_;
			TimeSpan boostTime = new TimeSpan(0, 0, 0, 0, BpRandom.GetRandomInteger(750, 1250));

			this.ControllingCreature.Attributes.TurningSpeed = chargeTurningSpeed_;
			this.ControllingCreature.Animation.FrameDuration /= 2;
		}

		/// <summary>
		/// Subtracts the same speedBoostValue_ that Start added; SetupVariables runs only in Start,
		/// so that value still matches.
		/// </summary>
		public void StopSpeedBoost()
		{
			if (!this.speedBoostActive_)
				return;

			this.ControllingCreature.Attributes.Speed -= this.speedBoostValue_;
			this.speedBoostActive_ = false;


			this.ControllingCreature.Attributes.TurningSpeed = this.baseTurningSpeed_;
			this.ControllingCreature.Animation.FrameDuration *= 2;
			this.inertia_ = this.baseInertia_;
		}

		/// <summary>
		/// Adds 0.5 turning speed and 400 weapon damage for 2500 ms, counted down in UpdateBooster.
		/// </summary>
		public void StartCloseCombatBoost()
		{
			if(this.closeCombatBoostActive_)
				return;

			this.closeCombatBoostActive_ = true;


			this.ControllingCreature.Attributes.TurningSpeed += closeCombatTurnBoostValue_;
			this.ControllingCreature.EquippedWeapon.DamageSphere.Damage += closeCombatDamageBoost_;
			
			this.closeCombatBoostTimeRemaining_ = new TimeSpan(0, 0, 0, 0, 2500);
 		}

		public void StopCloseCombatBoost()
		{
			// ChooseTarget and the speed boost set the turning speed absolutely, so the speed the
			// current mode uses is restored rather than the boost subtracted.
			this.ControllingCreature.Attributes.TurningSpeed = this.speedBoostActive_ ? chargeTurningSpeed_ : this.baseTurningSpeed_;
			// Subtracts the amount added on start, so the equipped weapon must be the same one
			// that received the boost.
			this.ControllingCreature.EquippedWeapon.DamageSphere.Damage -= closeCombatDamageBoost_;

			this.closeCombatBoostActive_ = false;
		}
		#endregion
	}
}
