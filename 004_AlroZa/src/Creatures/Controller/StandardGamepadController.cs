/*
 * Base gamepad controller for a creature. Each frame HandleInput turns the owning player's pad
 * into movement and facing, and for heroes into attack, booster, secondary fire and special
 * actions. The pad is found through the creature's player and its XboxPlayerIndex. A dead
 * creature, a missing player or a missing index makes each handler return without acting.
 * Subclasses can override HandleInput and reuse HandleMovement and HandleOtherInput.
 */
using TorteNor;
using AlroZa.Creatures;
using ScreenManagement;
using ScreenManagement.Services;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MiroDor;

namespace AlroZa.Creatures.Controller
{
    class StandardGamepadController : ICreatureController
    {
        /// <summary>
        /// Set by the ControllingCreature setter when the creature is a Hero; it gates the
        /// hero-only actions in HandleOtherInput.
        /// </summary>
        bool    isControllingHero_;
        public dCreatureControllerFinished CallbackFunction {get; set;}

        protected Creature      creature_;

        public Creature ControllingCreature
        {
            get { return creature_; }
            set { 
                creature_ = value; 

                if(creature_ is Hero)
                    isControllingHero_ = true;
                }
        }

        public StandardGamepadController(Creature creature)
        {
            ControllingCreature = creature;
        }

        public virtual void Initialize(GameTime gameTime)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public ITargetSelector  TargetSelector { get; set; }

        public virtual void HandleInput(InputState input)
        {
            if(ControllingCreature.State != CreatureState.Dead)
            {
                HandleMovement(input);
                HandleOtherInput(input);
            }
        }

        protected void HandleOtherInput(InputState input)
        {
            if(ControllingCreature.State == CreatureState.Dead || ControllingCreature.Player == null)
                return;

            if(ControllingCreature.Player.XboxPlayerIndex == null)
                return;

            PlayerIndex xP = ControllingCreature.Player.XboxPlayerIndex.Value;
            GamePadState xInput = input.CurrentGamePadStates[(int)xP];

            PlayerIndex pIndex;

            if(isControllingHero_)
            {
                var hero = ControllingCreature as Hero;
                // The left Control key also attacks. It is read with no player index, so a held
                // key makes every controller running this code attack.
                if(xInput.IsButtonDown(Buttons.RightTrigger) || (input.IsKeyHeld(Keys.LeftControl, null, out pIndex)))
                {
                    ControllingCreature.Attack();
                }

                // Presses are read from this pad alone, so another pad's press cannot hide one.
                // Only the first branch that matches runs each frame.
                if(input.IsNewButtonPress(Buttons.LeftShoulder, xP, out pIndex))
                {
                    if(pIndex == xP)
                        hero.ActivateBooster();
                }
                else if(input.IsNewButtonPress(Buttons.A, xP, out pIndex) ||
                    input.IsNewButtonPress(Buttons.LeftTrigger, xP, out pIndex))
                {
                    if(pIndex == xP)
                        hero.FireSecondary();
                }
                else if(input.IsNewButtonPress(Buttons.B, xP, out pIndex))
                {
                }
                else if(input.IsNewButtonPress(Buttons.X, xP, out pIndex) ||
                        input.IsNewKeyPress(Keys.Enter, null, out pIndex))
                {
                    if(pIndex == xP)
                        hero.ActivateSpecial();
                }
            }
        }

        protected void HandleMovement(InputState input)
        {
            if(ControllingCreature.State == CreatureState.Dead || ControllingCreature.Player == null)
                return;

            if(ControllingCreature.Player.XboxPlayerIndex == null)
                return;

            PlayerIndex xP = ControllingCreature.Player.XboxPlayerIndex.Value;
            GamePadState xInput = input.CurrentGamePadStates[(int)xP];

            Vector2 movementVector = Vector2.Zero;

            {
                var v = xInput.ThumbSticks.Left;
                movementVector.X += v.X;
                // Stick Y grows upward while screen Y grows downward, so it is negated here and
                // again for the aim below.
                movementVector.Y -= v.Y;
                // Only vectors longer than 1 are scaled down. A full diagonal such as (0.8, 0.8)
                // has length about 1.13 and becomes (0.71, -0.71), while a half push keeps its
                // shorter length for slower movement.
                if(movementVector.Length() > 1)
                    movementVector.Normalize();
                
                ControllingCreature.TargetMovementVector = movementVector;

                var  aimy = xInput.ThumbSticks.Right;
                // A centred right stick leaves the facing as it was instead of turning toward a
                // zero vector.
                if(aimy != Vector2.Zero)
                    ControllingCreature.ChangeOrientation(new Vector2(aimy.X, -aimy.Y));
            }
        }
    }
}
