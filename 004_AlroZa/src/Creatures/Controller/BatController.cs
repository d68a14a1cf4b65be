/*
 * Drives a flying creature through three modes held in mode_. In FlyAround it steers toward
 * destination_ while timeToAttack_ counts down. Idle picks a fresh nearby destination on the next
 * Update. Attack re-aims each frame at the hero returned by TargetSelector. MoveTo only writes a
 * unit direction to TargetMovementVector and turns the creature; the controller never sets
 * Position. Initialize must run before the first Update, or the mode is Idle and the timer zero.
 */
using System;
using AlroZa.Creatures;
using Microsoft.Xna.Framework;
using MiroDor;
using TorteNor;
using ScreenManagement;


namespace AlroZa.Creatures.Controller
{
    class BatController:ICreatureController
    {
         #region Constructor

        public BatController(Creature creature)
        {
            ControllingCreature = creature;
            TargetSelector = new NearestTargetSelector();
        }

        #endregion

        #region ICreatureController Slot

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

        public dCreatureControllerFinished CallbackFunction
        {
            get;
            set;
        }

        public void Initialize(GameTime gameTime)
        {
            destination_ = Playfield.GetRandomPosition(750, 500);
            mode_ = Mode.FlyAround;
            // The first attack comes 2 to 5 seconds after Initialize; later waits are refilled
            // when each attack starts.
            timeToAttack_ = new TimeSpan(0, 0, 0, BpRandom.GetRandomInteger(2, 5));
            MoveTo(destination_);

        }

        public void Update(GameTime gameTime)
        {
            switch (mode_)
            {
                case Mode.Idle:
                    // Idle lasts a single frame: FlySomewhere sets a new destination and switches
                    // back to FlyAround without steering in this Update.
                    FlySomewhere();
                    break;
                case Mode.FlyAround:
                    timeToAttack_ -= gameTime.ElapsedGameTime;
                    // On the frame the attack starts, the bat still steers toward its old
                    // destination. It retargets on the next Update. Steering comes first, so an
                    // attack due on arrival wins over Idle.
                    ReachDestination();
                    if (timeToAttack_ < TimeSpan.Zero)
                    {
                        mode_ = Mode.Attack;
                        // The timer is refilled when an attack starts, so the next FlyAround waits
                        // 5 to 10 seconds. The border point is what the bat heads for if no hero
                        // is there.
                        timeToAttack_ = new TimeSpan(0, 0, 0, BpRandom.GetRandomInteger(5, 10));
                        destination_ = Playfield.GetRandomPosition(PlayfieldLocation.AnyBorder);
                        ControllingCreature.Moan();
                    }
                    break;
                case Mode.Attack:
                    // Re-aiming every frame lets the bat follow a moving hero; Attack ends only
                    // when the bat gets within 10 units of that point, which drops it to Idle.
                    destination_ = SetCollisionCourse();
                    ReachDestination();
                    break;
            }
        }

        private void ReachDestination()
        {
            // Example: a bat at (100,100) with its destination at (106,108) is exactly 10 away,
            // not under 10, so it keeps steering.
            bool nearDestination = (ControllingCreature.Position - destination_).Length() < 10;

            if (nearDestination)
            {
                mode_ = Mode.Idle;
                return;
            }

            MoveTo(destination_);

   
        }

        private void FlySomewhere()
        {
            Vector2 newDestinationVector;
            do
            {
                destination_ = Playfield.GetRandomPosition(100, 100);
                newDestinationVector = destination_ - ControllingCreature.Position;
            } while (newDestinationVector.Length() < 100);

            if (newDestinationVector.Length() > 300)
            {
                // Long hops are cut to 50 to 100 percent of their length along the same line; for
                // example, a point 400 away with rand 0.75 becomes one 300 away.
                float rand = BpRandom.GetRandomFloat(0.5f, 1);
                destination_ = ControllingCreature.Position + newDestinationVector * rand;
            }
       


            mode_ = Mode.FlyAround;
        }


        private void MoveTo(Vector2 destination)
        {
            // Normalizing gives a unit vector, so the distance to the target does not change the
            // vector handed to the creature.
            movingDirection_ = (destination - ControllingCreature.Position);
            movingDirection_.Normalize();

            ControllingCreature.TargetMovementVector = movingDirection_;
            ControllingCreature.ChangeOrientation(ControllingCreature.TargetMovementVector);



        }
        public void HandleInput(InputState input)
        {
            
        }

        public Vector2 SetCollisionCourse()
        {
            CreatureBase nearestHero = TargetSelector.SelectTarget(ControllingCreature);

            // With no hero to chase, the bat keeps heading for the border position chosen when the
            // attack started.
            if (nearestHero == null)
            {
                return destination_;
            } 
            else
            {
                return nearestHero.Position;
            }

        }

        #endregion

        #region Variables

        private enum Mode
        {
            Idle,
            FlyAround,
            Attack
        }


        private Vector2 destination_;
        
        private Vector2 movingDirection_;

        private Mode mode_;

        private TimeSpan timeToAttack_;

        #endregion
    }
}
