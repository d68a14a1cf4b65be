/*
 * Moves a bat-spawning creature between random points on the playfield and now and then fires its
 * special. Initialize picks a first destination and enters FlyAround. Update then cycles through
 * three modes: Idle picks a new destination, FlyAround steers toward it while counting down the
 * spawn timer, and SpawnBat activates the special once before returning to Idle. MoveTo only sets
 * a unit direction and the orientation on the creature, which does the actual moving.
 */
using System;
using MiroDor;
using Microsoft.Xna.Framework;
using AlroZa.Creatures.Specials;

namespace AlroZa.Creatures.Controller
{
    class BatSpawnerController : ICreatureController
    {
        public Creature ControllingCreature { get; set; }
        public ITargetSelector TargetSelector { get; set; }
        public dCreatureControllerFinished CallbackFunction { get; set; }
        private enum Mode
        {
            Idle,
            FlyAround,
            SpawnBat
        }

        public BatSpawnerController(Creature creature)
        {
            ControllingCreature = creature;
            // Installs a BatSpawning object as the creature's Special; SpawnBat mode later calls
            // ActivateSpecial on this same creature.
            ControllingCreature.Special = new BatSpawning();
        }

        public void Initialize(GameTime gameTime)
        {
            destination_ = Playfield.GetRandomPosition(750, 500);
            mode_ = Mode.FlyAround;
            MoveTo(destination_);
        }


        public void Update(GameTime gameTime)
        {
            switch (mode_)
            {
                case Mode.Idle:
                    FlySomewhere();
                    break;

                case Mode.FlyAround:
                    // timeToSpawn_ starts at zero, so the first FlyAround update with any elapsed
                    // time already drops below zero and schedules a spawn.
                    timeToSpawn_ -= gameTime.ElapsedGameTime;
                    // Steers first, so a spawn due on arrival wins over Idle.
                    ReachDestination();

                    if (timeToSpawn_ < TimeSpan.Zero)
                    {
                        mode_ = Mode.SpawnBat;
                        // The next countdown is re-armed at the moment SpawnBat is entered, with a
                        // random value between 3000 and 5000 ms.
                        int mseconds = MiroDor.BpRandom.GetRandomInteger(3000, 5000);
                        timeToSpawn_ = new TimeSpan(0, 0, 0, 0, mseconds);
                    }
                    break;

                case Mode.SpawnBat:
                    ControllingCreature.ActivateSpecial();
                    mode_ = Mode.Idle;
                    break;
            }
        }

        private void ReachDestination()
        {
            // Arrival means within 10 units; until then the direction is set again every frame.
            bool zielErreicht = (ControllingCreature.Position - destination_).Length() < 10;
            if (zielErreicht)
            {
                mode_ = Mode.Idle;
                return;
            }

            MoveTo(destination_);
        }

        private void FlySomewhere()
        {
            Vector2 toDestination;
            do
            {
                destination_ = Playfield.GetRandomPosition(100, 100);
                toDestination = destination_ - ControllingCreature.Position;
            } while (toDestination.Length() < 100);

            // Far destinations are pulled back along the same line: a point 400 units away with
            // percent 0.75 ends up 300 units from the creature.
            if (toDestination.Length() > 300)
            {
                float percent = BpRandom.GetRandomFloat(0.5f, 1.0f);
                destination_ = ControllingCreature.Position + (toDestination * percent);
            }

            mode_ = Mode.FlyAround;
        }

        private void MoveTo(Vector2 destination)
        {
            movingDirection_ = destination - ControllingCreature.Position;
            movingDirection_.Normalize();
            ControllingCreature.TargetMovementVector = movingDirection_;
            ControllingCreature.ChangeOrientation(ControllingCreature.TargetMovementVector);
        }

        public void HandleInput(ScreenManagement.InputState input)
        {
        }

        Vector2 destination_;
        Vector2 movingDirection_;
        Mode mode_ = Mode.Idle;
        TimeSpan timeToSpawn_;
    }
}
