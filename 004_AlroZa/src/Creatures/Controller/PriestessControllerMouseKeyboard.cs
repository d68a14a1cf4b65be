using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using ScreenManagement;
using TorteNor;

namespace AlroZa.Creatures.Controller
{
    /// <summary>
    /// Controller for Priestess using mouse & key.
    /// </summary>
    class PriestessControllerMouseKeyboard : StandardMouseKeyboardController
    {
        /// <summary>
        /// Countdown to the second nova. Zero or less means none is pending.
        /// </summary>
        private TimeSpan timeToSecondNova_;

        public PriestessControllerMouseKeyboard(Creature creature) : base(creature)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The second nova fires once, when the countdown crosses zero, with 0 as its last
            // argument instead of the first nova's 10.
            if (timeToSecondNova_ > TimeSpan.Zero)
            {
                timeToSecondNova_ -= gameTime.ElapsedGameTime; 
                if (timeToSecondNova_ <= TimeSpan.Zero)
                {
                    ControllingCreature.BattleGear.LaunchNova(ControllingCreature.Position, ControllingCreature, 0);
                }
            }
        }

        /// <summary>
        /// Handles input events. Takes care of mouse controlled character movement.
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(InputState input)
        {
            // pretend Hero is dead until he has respawned 
            if (ControllingCreature.State == CreatureState.Dead || ControllingCreature.Player == null)
                return;

            // Input is ignored until the player has an XboxPlayerIndex.
            PlayerIndex? pi = ControllingCreature.Player.XboxPlayerIndex;
            if (!pi.HasValue)
                return;

            // handles input for movement of characters and assigns values to the movement vectors
            HandleMovement(input);

            // handle attack input, special, interaction and such
            HandleOtherInput(input);

            MouseState mouseState = Mouse.GetState();

            if (mouseState.LeftButton == ButtonState.Pressed)
            {
                ControllingCreature.Attack();
            }

            // A right click costs 10 mana and fires one nova now and a second after 75 ms. Without
            // enough mana nothing happens, and a new press while one is pending restarts the
            // countdown.
            if (input.IsNewRightMouseButtonPress())
            {
                if (ControllingCreature.DrainMana(Constants.ManaCostNova))
                {
                    ControllingCreature.BattleGear.LaunchNova(ControllingCreature.Position, ControllingCreature, 10);
                    timeToSecondNova_ = new TimeSpan(0, 0, 0, 0, 75);
                }
            }
        }
    }
}
