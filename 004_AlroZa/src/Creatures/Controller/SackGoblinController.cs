/*
 * Steers one creature through a wandering routine until a fixed deadline, then sends it toward the
 * playfield border. Initialize must run first, because it sets the escape deadline and the first
 * walk target. Each Update may play a random moan, then acts on mode_: Idle chooses between
 * walking and standing, WalkAround steers toward destination_ until within 5 units, StandAround
 * halts for a random time, and Escape heads for a border point. MoveTo does the steering toward a
 * point and also clears justStoodAround_, which keeps the creature from standing twice in a row.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TorteNor;
using MiroDor;
using MiroDor.Graphics;
using ScreenManagement;

namespace AlroZa.Creatures.Controller
{
    class SackGoblinController : ICreatureController
    {
        public Creature ControllingCreature { get; set; }
        public ITargetSelector TargetSelector { get; set; }
        public dCreatureControllerFinished CallbackFunction { get; set; }
        private Vector2 destination_;
        private Vector2 movingDirection_;
        private enum Mode : int { Idle, WalkAround, StandAround, Escape };
        private Mode mode_;
        /// <summary>
        /// Absolute game time after which Update switches to Escape.
        /// </summary>
        private TimeSpan timeToEscape_;
        private TimeSpan timeStandAround_;
        /// <summary>
        /// Counts down every frame, and a moan can only happen once it is negative. It starts at
        /// zero, so a moan is already possible after the first frame.
        /// </summary>
        private TimeSpan noisePause_;
        private bool justStoodAround_;
        private float lastLife_;

        public SackGoblinController(Creature creature)
        {
            ControllingCreature = creature;
            lastLife_ = ControllingCreature.Attributes.Life;
        }

        public void Initialize(GameTime gameTime)
        {
            timeToEscape_ = gameTime.TotalGameTime + Constants.GoblinSackAppearanceDuration;
            destination_ = Playfield.GetRandomPosition(750, 500);
            mode_ = Mode.WalkAround;
            MoveTo(destination_);
        }
        public void Update(GameTime gameTime)
        {
            // This is re-applied on every frame past the deadline, so no other mode can take over
            // after escaping starts.
            bool shouldEscape = timeToEscape_ < gameTime.TotalGameTime;
            if (shouldEscape)
            {
                mode_ = Mode.Escape;
            }

            MakeNoise(gameTime);
            switch (mode_)
            {
                case Mode.Idle:
                    {
                        StartWalkingOrStandAround();
                        break;
                    }
                case Mode.WalkAround:
                    {
                        // The heading is recomputed every frame, so it follows the creature's
                        // actual position.
                        MoveTo(destination_);

                        // A blocked creature gets a new target instead of pushing against the
                        // obstacle.
                        if (ControllingCreature.MovementBlocked)
                        {
                            SelectNextDestination();
                        }                     
                        
                        bool destinationReached = (ControllingCreature.Position - destination_).Length() < 5;
                        
                        if (destinationReached)
                        {
                            mode_ = Mode.Idle;
                        }
                        break;
                    }
                case Mode.StandAround:
                    {
                        // A zero vector keeps the creature still while the countdown runs.
                        ControllingCreature.TargetMovementVector = Vector2.Zero;
                        timeStandAround_ -= gameTime.ElapsedGameTime;
                        if (timeStandAround_ < TimeSpan.Zero)
                        {
                            mode_ = Mode.Idle;
                        }
                        // This makes StartWalkingOrStandAround choose walking next. MoveTo clears
                        // the flag again.
                        justStoodAround_ = true;
                        break;
                    }
                case Mode.Escape:
                    {
                        // Escaping() and a new border target happen on the first Escape frame and
                        // again whenever movement is blocked. Otherwise the same border point is
                        // kept.
                        if (ControllingCreature.State != CreatureState.Escaping || ControllingCreature.MovementBlocked)
                        {
                            ControllingCreature.Escaping();                               
                            destination_ = Playfield.GetRandomBorderPosition();
                        }
                        MoveTo(destination_);
                        break;
                    }
            }
        }

        private void MakeNoise(GameTime gameTime)
        {
            noisePause_ -= gameTime.ElapsedGameTime;
            Laugh(gameTime);
        }

        private void Laugh(GameTime gameTime)
        {
            if (noisePause_ < TimeSpan.Zero)
            {
                // There is a 1% chance per frame once the pause has expired. After a moan, the
                // next one waits at least 2 seconds.
                if (BpRandom.GetRandomDouble() < 0.01)
                {
                    ControllingCreature.Moan();
                    noisePause_ = new TimeSpan(0, 0, 2);

                }
            }
        }

        private void Ouch(GameTime gameTime)
        {
            // There is a 20% chance to cry out, and a cry also holds off moans for 1 second.
            if (BpRandom.GetRandomDouble() < 0.2)
            {
                ControllingCreature.Ouch();
                noisePause_ = new TimeSpan(0,0,1);
            }
        }


        private void StartWalkingOrStandAround()
        {
            // Walking has a 70% chance and standing 30%, except that standing is ruled out right
            // after a stand.
            if (BpRandom.GetRandomDouble() > 0.3 || justStoodAround_)
            {
                SelectNextDestination();
                mode_ = Mode.WalkAround;
            }
            else
            {
                // The stand lasts a random number of milliseconds between 500 and 2000.
                int standTime = BpRandom.GetRandomInteger(500, 2000);
                timeStandAround_ = new TimeSpan(0, 0, 0, 0, standTime);
                mode_ = Mode.StandAround;
            }
        }

        private void SelectNextDestination()
        {
            Vector2 toDestination;
            do
            {
                // Keeps redrawing until the target is at least 100 units away.
                destination_ = Playfield.GetRandomPosition(400, 300);
                toDestination = destination_ - ControllingCreature.Position;
            }
            while (toDestination.Length() < 100);

            // A target farther than 300 units is pulled in along the same line to 50–100% of the
            // distance. For example, a target 400 units away with f = 0.6 ends up 240 units away.
            if (toDestination.Length() > 300)
            {
                float f = BpRandom.GetRandomFloat(0.5f, 1);
                destination_ = ControllingCreature.Position + toDestination * f;
            }
        }

        private void MoveTo(Vector2 destination)
        {
            justStoodAround_ = false;
            movingDirection_ = destination - ControllingCreature.Position;
            // Normalized, so TargetMovementVector carries only a direction, not the distance.
            movingDirection_.Normalize();
            ControllingCreature.TargetMovementVector = movingDirection_;
            ControllingCreature.ChangeOrientation(ControllingCreature.TargetMovementVector);
        }
        public void HandleInput(InputState input)
        {

        }
    }
}
