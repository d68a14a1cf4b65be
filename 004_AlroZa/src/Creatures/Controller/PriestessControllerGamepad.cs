/*
 * Extends the standard gamepad controller with a nova that costs mana and fires twice: once on the
 * button press, and again 75 ms later from Update. HandleInput runs the base movement and other
 * input first, then the trigger attack, then the nova. timeToSecondNova_ is the state that links
 * the two methods.
 */
using System;
using TorteNor;
using ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AlroZa.Creatures.Controller
{
    class PriestessControllerGamepad : StandardGamepadController
    {
        public PriestessControllerGamepad(Creature creature)
            : base(creature)
        {
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (timeToSecondNova_ > TimeSpan.Zero)
            {
                timeToSecondNova_ -= gameTime.ElapsedGameTime;
                // Fires once, when the countdown crosses zero; the value then stays non-positive,
                // so no further nova fires until HandleInput sets the timer again.
                if (timeToSecondNova_ <= TimeSpan.Zero)
                {
                    ControllingCreature.BattleGear.LaunchNova(ControllingCreature.Position, ControllingCreature, 0);
                }
            }

        }

        public override void HandleInput(InputState input)
        {
            //if dead or without player: do nothing
            if (ControllingCreature.State == CreatureState.Dead || ControllingCreature.Player == null)
                return;
            if (ControllingCreature.Player.XboxPlayerIndex == null)
                return;
            PlayerIndex playerIndex = (PlayerIndex)ControllingCreature.Player.XboxPlayerIndex;

            HandleMovement(input);
            HandleOtherInput(input);

            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];

            // This checks for a held trigger, not a new press, so Attack is called on every input
            // pass while the trigger is down.
            if (gamePadState.IsButtonDown(Buttons.RightTrigger))
            {
                ControllingCreature.Attack();
            }

            PlayerIndex index;
            if (input.IsNewButtonPress(Buttons.A, null, out index) || input.IsNewButtonPress(Buttons.LeftTrigger, null, out index))
            {
                // IsNewButtonPress with null accepts any pad, so the reported index is checked,
                // and mana is drained only for a press from this creature's pad.
                if (index == playerIndex && ControllingCreature.DrainMana(Constants.ManaCostNova))
                {
                    ControllingCreature.BattleGear.LaunchNova(ControllingCreature.Position, ControllingCreature, 10);
                    this.timeToSecondNova_ = new TimeSpan(0, 0, 0, 0, 75);

                }
            }
        }
        private TimeSpan timeToSecondNova_ = TimeSpan.Zero;
    }

}
