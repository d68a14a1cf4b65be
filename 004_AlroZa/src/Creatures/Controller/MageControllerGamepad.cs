/*
 * Drives a mage hero from its player's gamepad and adds a flamethrower held on A or the left
 * trigger. HandleInput decides each frame whether the flame is wanted. FireInferno is called from
 * Update while the mage is alive, or from HandleInput once it is dead. It drains mana, throws
 * flames, and switches the looping sound and the animation when firing starts or stops. fire_ and
 * previousFire_ carry that state between calls.
 */
using TorteNor;
using ScreenManagement;
using ScreenManagement.Services;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MiroDor;

namespace AlroZa.Creatures.Controller
{
    class MageControllerGamepad : StandardGamepadController
    {
        /// <summary>
        /// Shared by every mage controller and used without a null check in FireInferno, so it must
        /// be assigned before the first update.
        /// </summary>
        public static ISoundMaster Sound;

        bool                fire_;
        /// <summary>
        /// Holds fire_ as it stood after the last FireInferno call, so the frame where firing
        /// starts or stops can be spotted.
        /// </summary>
        bool                previousFire_;
        AudioEmitter        flameSoundEmitter_ = new AudioEmitter();        

        public MageControllerGamepad(Creature creature) : base(creature)
        {
        }

        public override void HandleInput(InputState input)
        {
            // This replaces the base input handling, so the guards are repeated here and
            // HandleOtherInput is never called. A dead mage is no longer updated, so its flame is
            // put out here, which ends the sound loop.
            if(ControllingCreature.State == CreatureState.Dead || ControllingCreature.Player == null)
            {
                fire_ = false;
                FireInferno();
                return;
            }

            if(ControllingCreature.Player.XboxPlayerIndex == null)
                return;

            PlayerIndex xP = ControllingCreature.Player.XboxPlayerIndex.Value;
            HandleMovement(input);
            GamePadState xInput = input.CurrentGamePadStates[(int)xP];

            var hero = ControllingCreature as Hero;

            if(input.IsButtonHeld(Buttons.A, xP)
                || input.IsButtonHeld(Buttons.LeftTrigger, xP))
            {
                // Mana is checked only to start the flame; once set, holding the button keeps it
                // on until a failed drain in FireInferno clears it.
                if(! fire_
                    && ControllingCreature.Attributes.Mana > Constants.MinManaInferno
                    && ControllingCreature.State != CreatureState.Dead
                    )
                {
                    fire_ = true;
                }
            }
            else
            {
                fire_ = false;
            }

            // Right-trigger attacks are blocked while the flame is on.
            if(! fire_ && xInput.IsButtonDown(Buttons.RightTrigger))
            {
                ControllingCreature.Attack();
            }

            PlayerIndex pIndex;

            if(input.IsNewButtonPress(Buttons.LeftShoulder, xP, out pIndex))
            {
                if(pIndex == xP)
                    hero.ActivateBooster();
            }
            else if(input.IsNewButtonPress(Buttons.X, xP, out pIndex))
            {
                if(pIndex == xP)
                    hero.ActivateSpecial();
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if(ControllingCreature.State != CreatureState.Dead)
                FireInferno();
        }

        void FireInferno()
        {
            bool fireStopped  = false;
            bool fireStarted  = false;

            // Each firing frame costs ManaCostInferno; when the drain fails the flame goes out
            // here.
            if(fire_ && ControllingCreature.DrainMana(Constants.ManaCostInferno)) // manaconsumptionfactor
            {
                ((Hero)ControllingCreature).BattleGear.ThrowFlames();
            }
            else
            {
                fire_ = false;
            }

            // With previousFire_ false and fire_ true the loop starts, and the reverse stops it,
            // so PlayLoop and StopLoop run once per burst rather than every frame.
            fireStarted = ! previousFire_ && fire_;
            fireStopped = previousFire_ && ! fire_;

            if(fireStopped)
            {
                ControllingCreature.Animation.ResetConstantFrameShift();
                Sound.StopLoop();
            }

            if(fireStarted)
            {
                ControllingCreature.Animation.SetConstantFrameShift(6);
                Sound.PlayLoop("flamethrower", flameSoundEmitter_);
            }

            if(fire_)
            {
                flameSoundEmitter_.Position = new Vector3(ControllingCreature.Position.X, ControllingCreature.Position.Y, 0);
                Sound.UpdateLoop(flameSoundEmitter_);
            }

            previousFire_ = fire_;
        }
    }
}
