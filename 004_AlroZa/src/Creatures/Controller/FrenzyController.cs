/*
 * Runs a timed frenzy for one creature. Initialize stores the end time, takes the creature's
 * position as the frenzy center and picks a first destination around it. Each Update after that
 * steers the creature toward its destination, spins its facing, attacks and drops explosives at
 * short random intervals. Once the end time has passed, Update calls CallbackFunction instead.
 * HandleInput moves the frenzy center, so later destinations follow the player's input. Initialize
 * must run before Update: the end time otherwise stays at zero, and the frenzy counts as over on
 * the first Update.
 */
using System;
using MiroDor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using TorteNor;

namespace AlroZa.Creatures.Controller
{
    class FrenzyController : ICreatureController
    {
        #region Fields

        Vector2 frenzyCenter_;
        Vector2 destination_, movingDirection_, escapeDestination_ = Vector2.Zero;
        TimeSpan tpEndFrenzy_, tpNextExplosiveDrop_;


        #endregion

        #region Initialization

        public dCreatureControllerFinished CallbackFunction { get; set; }

        public Creature ControllingCreature { get; set; }

        public ITargetSelector TargetSelector { get; set; }

        public FrenzyController(Creature creature)
        {
            ControllingCreature = creature;
        }

        public void Initialize(GameTime gameTime)
        {            
            tpEndFrenzy_ = gameTime.TotalGameTime + Constants.FrenzyDuration;
            frenzyCenter_ = ControllingCreature.Position;
            destination_ = ChooseRandomDestinationAround(frenzyCenter_, Constants.FrenzyRadius);

            // The first drop is scheduled from a point 0.4 s ahead, plus the random 25–300 ms
            // added inside, so it lands between 0.425 s and 0.7 s after the start.
            SetNextExplosiveDropTimepoint(gameTime.TotalGameTime + TimeSpan.FromSeconds(0.4));
        }

        #endregion
        
        #region Update

        public void Update(GameTime gameTime)
        {
            if (ControllingCreature.State == CreatureState.Dead)
                return;

            // Both checks are strict, so an action fires only on the first Update whose game time
            // is past the stored time point.
            bool endFrenzy = this.tpEndFrenzy_ < gameTime.TotalGameTime;  
            bool dropNextExplosive = this.tpNextExplosiveDrop_ < gameTime.TotalGameTime;

            if (!endFrenzy)
            {
                FrenzyAround();
                // GetOrientation depends only on the clock, so the creature spins whatever
                // direction it is moving in.
                ControllingCreature.ChangeOrientation(GetOrientation(gameTime));
                ControllingCreature.Attack();

                if (dropNextExplosive)
                {
                    ControllingCreature.BattleGear.PlaceExplosive(ControllingCreature.Position, ControllingCreature, 250, 400, 1000, true, 1);                    
                    // The next drop is scheduled from the current time, so drops come 25–300 ms
                    // apart. At most one drop happens per Update, even after a long frame.
                    SetNextExplosiveDropTimepoint(gameTime.TotalGameTime);                   
                }
            }
            else if (CallbackFunction != null)
            {
                // Nothing here clears the callback or the end time, so it is called again on every
                // later Update for as long as this controller keeps being updated.
                CallbackFunction();        
            }
        }

        /// <summary>
        /// A new target is picked once the creature is within 25 units of its destination, or when
        /// its movement is blocked. Otherwise it keeps heading for the old one.
        /// </summary>
        private void FrenzyAround()
        {
            // Choose new destination
            bool newDestinationChoosingNeeded = (ControllingCreature.Position - destination_).Length() < 25 ||
                                                 ControllingCreature.MovementBlocked;

            if (newDestinationChoosingNeeded)
            {
                destination_ = ChooseRandomDestinationAround(frenzyCenter_, Constants.FrenzyRadius);
            }
           
            movingDirection_ = destination_ - ControllingCreature.Position;
            movingDirection_.Normalize();
      
            ControllingCreature.TargetMovementVector = movingDirection_;
        }

        #endregion

        #region Input Handling

        public void HandleInput(InputState input)
        {
            // Both keyboard and gamepad players must have an XboxPlayerIndex. Players without one
            // cannot move the frenzy center.
            if (ControllingCreature.State == CreatureState.Dead || ControllingCreature.Player == null)
                return;
        
            if (ControllingCreature.Player.XboxPlayerIndex == null)
                return;

            float dX = 0.0f, dY = 0.0f;
            float speedFactor = 5.0f;

            // XBOX
            if (!ControllingCreature.Player.IsUsingKeyboard)
            {
                PlayerIndex playerIndex = (PlayerIndex)ControllingCreature.Player.XboxPlayerIndex;
                // The player index is cast to int to select that pad's entry in
                // CurrentGamePadStates.
                GamePadState currentState = input.CurrentGamePadStates[(int)playerIndex];

                dX = currentState.ThumbSticks.Left.X * speedFactor;
                dY = currentState.ThumbSticks.Left.Y * speedFactor;
            }
            else
            {
                //Keyboard
                KeyboardState currentKeyState = Keyboard.GetState();

                // The checks run in order, so when opposite keys are both held, Right beats Left
                // and Down beats Up.
                if (currentKeyState.IsKeyDown(Keys.Left) || currentKeyState.IsKeyDown(Keys.A))
                    dX = -speedFactor;
                if (currentKeyState.IsKeyDown(Keys.Right) || currentKeyState.IsKeyDown(Keys.D))
                    dX = speedFactor;
                if (currentKeyState.IsKeyDown(Keys.Up) || currentKeyState.IsKeyDown(Keys.W))
                    dY = speedFactor;
                if (currentKeyState.IsKeyDown(Keys.Down) || currentKeyState.IsKeyDown(Keys.S))
                    dY = -speedFactor;
            }
                     
            ChangePosition(dX, dY);
        }

        /// <summary>
        /// dY is subtracted because stick and key input treat up as positive, while the center's Y
        /// grows downward. Example: Up gives dY = 5, so the center's Y drops by 5. The moved center
        /// then goes through Playfield.FixPosition with the player margin.
        /// </summary>
        public void ChangePosition(float dX, float dY)
        {
            frenzyCenter_.X += dX;
            frenzyCenter_.Y -= dY;

            Playfield.FixPosition(ref frenzyCenter_, Playfield.PlayerMargin);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Destinations are measured from the creature's current position, not the frenzy center. A
        /// random direction and a length between 10 and 800 are drawn, repeating until the point
        /// lies inside the playfield margin.
        /// </summary>
        private Vector2 ChooseRandomDestination(int marginToBorder)
        {
            Vector2 destination;
            
            do
            {   // Choose random destination
                Vector2 direction = BpRandom.GetRandomUnitVector2();
                int length = BpRandom.GetRandomInteger(10, 800);
                destination = ControllingCreature.Position + direction * length;

            } while (!DestinationOnPlayfield(destination, marginToBorder));

            return destination;
        }

        /// <summary>
        /// Lengths run from 25 to twice the radius from the center, so a point can pass however far
        /// the creature has strayed. A point is rejected if it lies more than radius from center or
        /// off the playfield. With radius 350, lengths run from 25 to 700. The loop repeats until a
        /// point passes.
        /// </summary>
        private Vector2 ChooseRandomDestinationAround(Vector2 center, int radius)
        {
            Vector2 destination, direction, difference;

            do
            {   // Choose random destination
                direction = BpRandom.GetRandomUnitVector2();
                int length = BpRandom.GetRandomInteger(25, radius * 2);
                destination = center + direction * length;

                difference = destination - center;
            } while (difference.Length() > radius || !DestinationOnPlayfield(destination, Playfield.PlayerMargin));

            return destination;
        }

        /// <summary>
        /// The lower bounds are inclusive and the upper bounds exclusive. X must lie in [margin,
        /// Width - margin) and Y in [margin, Height - margin).
        /// </summary>
        private bool DestinationOnPlayfield(Vector2 destination, int margin)
        {
            // Is destination on playfield?
            if (destination.X >= margin && destination.X < Playfield.Width - margin &&
                destination.Y >= margin && destination.Y < Playfield.Height - margin)
                return true;

            return false;
        }

        private Vector2 GetOrientation(GameTime gameTime)
        {
            // Milliseconds is only the 0–999 part of the time, so selector steps through 0–998 and
            // wraps twice per second. That makes one full turn every 500 ms.
            int selector = gameTime.TotalGameTime.Milliseconds * 2 % 1000;
            // The value is in radians, despite the name. Example: at 250 ms, selector is 500, the
            // angle is π, and the result is (sin π, cos π) = (0, -1).
            double degree =  (selector / 1000.0f) * Math.PI * 2;

            float x = (float)Math.Sin(degree);
            float y = (float)Math.Cos(degree);

            return new Vector2(x, y);
        }

        private void SetNextExplosiveDropTimepoint(TimeSpan currentTime)
        {
            // The next drop comes 25–300 ms after the given time.
            int randomFactor = BpRandom.GetRandomInteger(25, 300);
            this.tpNextExplosiveDrop_ = currentTime + new TimeSpan(0, 0, 0, 0, randomFactor);
        }

        #endregion
    }
}
