/*
 * Drives a bomber creature through a per-frame state machine. It walks from its spawn point to a
 * spot 150 to 300 units in from the playfield edge, then stands for 2.5 to 4 seconds facing the
 * target its selector picks. After that it runs at that target. Once close enough it shakes in
 * place for half a second, places an explosive using its weapon's damage and damage-sphere radius,
 * and dies. Initialize sets the Idle mode before Update is called, and mode_, destination_ and
 * currentTarget_ carry state from one Update call to the next. MoveTo is the helper every walking
 * mode uses to set the movement vector and facing.
 */
using System;
using Microsoft.Xna.Framework;
using AlroZa.Creatures.Specials;
using ScreenManagement;

namespace AlroZa.Creatures.Controller
{
    class BomberController : ICreatureController
    {
        /// <summary>
        /// Update moves through these modes in declaration order; Idle lasts a single call and
        /// Explode ends with the creature's death.
        /// </summary>
        private enum Mode { Idle, EnterPlayfield, StandAround, Run, Explode };

        #region fields
        /// <summary>
        /// Idle is also the default value, being the first enum member; Initialize sets it
        /// explicitly.
        /// </summary>
        private Mode mode_;
        
        //where the creature is running to get to (mostly outside playfield)
        private Vector2 destination_;

        private Vector2 movingDirection_;
        /// <summary>
        /// Position written by the previous Explode call; a mismatch means something else moved the
        /// bomber, so the shake re-centres there.
        /// </summary>
        private Vector2 lastBomberPosition_;

        /// <summary>
        /// Half-second fuse counted down by elapsed game time until it drops below zero.
        /// </summary>
        private TimeSpan timeToExplode_;
        /// <summary>
        /// Random 2500 to 4000 ms wait, counted down in StandAround.
        /// </summary>
        private TimeSpan timeStandAround_;

        /// <summary>
        /// Refreshed on every StandAround call and then kept unchanged while running; may be null.
        /// </summary>
        private TorteNor.CreatureBase currentTarget_;
        #endregion


        #region properties
        public Creature ControllingCreature { get; set; }
        public ITargetSelector TargetSelector { get; set; }
        public dCreatureControllerFinished CallbackFunction { get; set; }
        #endregion

        /// <summary>
        /// Installs a nearest-target selector and new BattleGear on the creature; Explode later
        /// places the bomb through that BattleGear.
        /// </summary>
        public BomberController(Creature creature)
        {
            ControllingCreature = creature;

            TargetSelector = new NearestTargetSelector();

            creature.BattleGear = new BattleGear(creature);
        }

        /// <summary>
        /// sets initial mode
        /// </summary>
        public void Initialize(GameTime gameTime)
        {
            mode_ = Mode.Idle;
        }

        #region update logic
        /// <summary>
        /// Advances the state machine one step; each case reads and updates the shared fields, and
        /// some cases switch mode_ for the next call.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            bool destinationReached;
            int standTime;

            switch (mode_)
            {
                case Mode.Idle:
                    // The destination is picked once, and the bomber starts moving toward it in
                    // the same call.
                    destination_ = PickInitialDestination();

                    mode_ = Mode.EnterPlayfield;

                    MoveTo(destination_);
                    break;

                case Mode.EnterPlayfield:
                    MoveTo(destination_);

                    Vector2 relativDistance = ControllingCreature.Position - destination_;

                    // Within 5 units counts as arrived, e.g. a bomber at (153,400) heading for
                    // (150,400) is 3 away and switches to StandAround.
                    destinationReached = (relativDistance.Length() < 5);

                    if (destinationReached)
                    {
                        standTime = MiroDor.BpRandom.GetRandomInteger(2500, 4000);
                        timeStandAround_ = new TimeSpan(0, 0, 0, 0, standTime);
                        mode_ = Mode.StandAround;
                    }

                    break;
                
                case Mode.StandAround:
                    // A zero movement vector holds the bomber still while it waits.
                    ControllingCreature.TargetMovementVector = Vector2.Zero;

                    timeStandAround_ -= gameTime.ElapsedGameTime;

                    //Get Target
                    currentTarget_ = TargetSelector.SelectTarget(ControllingCreature);

                    // Without a target the countdown still runs but the mode stays; when a target
                    // later appears after the time ran out, Run starts on that same call.
                    if (currentTarget_ == null)
                    {
                        break;
                    }
                    //Turn bomber to target
                    ControllingCreature.ChangeOrientation(currentTarget_.Position - ControllingCreature.Position);

                    // This check is only reached with a non-null target, so Run starts with
                    // currentTarget_ set.
                    if (timeStandAround_ < TimeSpan.Zero)
                        mode_ = Mode.Run;

                    break;

                case Mode.Run:
                    if (currentTarget_ == null)
                        break;

                    // Tracks the target's current position on every call, so a moving target is
                    // followed.
                    destination_ = currentTarget_.Position;

                    //move to creaturebase
                    float distanceToHit = (ControllingCreature.Position - destination_).Length();

                    // The arrival radius is the target's width if it is wider than the bomber,
                    // otherwise 0.75 of the bomber's width; e.g. a bomber 40 wide against a target
                    // 20 wide gives 30, against a target 60 wide gives 60.
                    float allowedDistance = (currentTarget_.BoundingBox.Width > ControllingCreature.BoundingBox.Width) 
                                                ? currentTarget_.BoundingBox.Width 
                                                : 0.75f * ControllingCreature.BoundingBox.Width;

                    destinationReached = distanceToHit < allowedDistance;

                    if (destinationReached)
                    {
                        // destination_ is reused as the centre point the shake stays around.
                        timeToExplode_ = new TimeSpan(0, 0, 0, 0, 500);
                        destination_ = ControllingCreature.Position;
                        mode_ = Mode.Explode;
                    }
                    else
                    {
                        MoveTo(destination_);
                    }
                    break;

                case Mode.Explode:
                    timeToExplode_ -= gameTime.ElapsedGameTime;

                    if (timeToExplode_ < TimeSpan.Zero)
                    {
                        // The bomb is placed at the bomber's own position with its equipped
                        // weapon's base damage and damage-sphere radius.
                        ControllingCreature.BattleGear.PlaceExplosive(ControllingCreature.Position,
                                                                     ControllingCreature, 
                                                                     ControllingCreature.EquippedWeapon.BaseDamage,
                                                                     ControllingCreature.EquippedWeapon.DamageSphere.Radius,
                                                                     1,
                                                                     false,
                                                                     2);
                        // Die receives the reverse of the bomber's facing direction.
                        ControllingCreature.Die(-ControllingCreature.Orientation);
                    }
                    else
                    {
                        //move up and down
                        //Keep at archived distance to destination

                        //If not shaking restore last destination
                        if (lastBomberPosition_ != ControllingCreature.Position)
                        {
                            // The bomber was moved by something other than the shake, so its new
                            // position becomes the shake centre.
                            destination_ = ControllingCreature.Position;
                        }

                        ControllingCreature.TargetMovementVector = Vector2.Zero;

                        //shake creature
                        ControllingCreature.Position = destination_ + MiroDor.BpRandom.GetRandomUnitVector2() * 5;
                        // Two random 5-unit offsets place the bomber anywhere up to 10 units from
                        // the centre.
                        ControllingCreature.Position += MiroDor.BpRandom.GetRandomUnitVector2() * 5;

                        lastBomberPosition_ = ControllingCreature.Position;
                    }

                    break;
                default:
                    break;
            }
        }
        #endregion
        #region private helpers

        /// <summary>
        /// A spawn exactly on the left or right edge keeps Y and moves X 150 to 300 units inward,
        /// and a spawn on the top or bottom edge keeps X and moves Y inward. Any other spawn gets a
        /// random frame position from Playfield. E.g. a spawn at (0,420) yields (150..300, 420).
        /// The edge tests use exact float equality.
        /// </summary>
        private Vector2 PickInitialDestination() 
        {
            float x = ControllingCreature.Position.X;
            float y = ControllingCreature.Position.Y;

            Vector2 pos = ControllingCreature.Position;

            //Horizontal Spawn
            if (x == 0)
            {
                pos.X = MiroDor.BpRandom.GetRandomInteger(150,300);
            }
            else if (x == Playfield.Width)
            {
                pos.X = Playfield.Width - MiroDor.BpRandom.GetRandomInteger(150, 300);
            }
            //Vertical Spawn
            else if (y == 0)
            {
                pos.Y = MiroDor.BpRandom.GetRandomInteger(150, 300);
            }
            else if (y == Playfield.Height)
            {
                pos.Y = Playfield.Height - MiroDor.BpRandom.GetRandomInteger(150, 300);
            }
            else
            {
                //pick border position on inner rectangle [150,+300]
                pos = Playfield.GetRandomFramePosition(150, 300);
            }

            return pos;
        }

        /// <summary>
        /// Sets a unit movement vector toward the destination and turns the creature to face along
        /// it.
        /// </summary>
        private void MoveTo(Vector2 destination)
        {
            movingDirection_ = destination - ControllingCreature.Position;
            // Normalizing a zero vector would give NaN components, so exact arrival returns early
            // and leaves the previous movement vector in place.
            if (movingDirection_ == Vector2.Zero)
                return; 

            movingDirection_.Normalize();

            //Move creature
            ControllingCreature.TargetMovementVector = movingDirection_;
            
            //Turn creature around
            ControllingCreature.ChangeOrientation(ControllingCreature.TargetMovementVector);
        }
        #endregion

        /// <summary>
        /// Input is ignored; the bomber is driven only by Update.
        /// </summary>
        public void HandleInput(InputState input) { }
    }
}
