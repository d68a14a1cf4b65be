/*
 * Drives a mage hero from mouse and keyboard. Movement and aiming come from the base controller,
 * the left button attacks, and holding the right button keeps a flamethrower going. HandleInput
 * only sets or clears the fire_ flag. Update then calls FireInferno, which drains mana, throws
 * flames and compares fire_ with previousFire_ to find the frames where firing starts or stops. On
 * those frames it switches the looping sound and the animation frame shift. The static Sound field
 * is used on every start, stop and firing frame, so it must be assigned before any mage fires.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using ScreenManagement;
using ScreenManagement.Services;

using TorteNor;

namespace AlroZa.Creatures.Controller
{
    /// <summary>
    /// Defines the Controller for mouse and keyboard controlling a Mage.
    /// </summary>
    class MageControllerMouseKeyboard : StandardMouseKeyboardController
    {
        /// <summary>
        /// The value of fire_ at the end of the last FireInferno call, compared with fire_ to find
        /// the start and stop edges.
        /// </summary>
        bool previousFire_;
        /// <summary>
        /// Set by HandleInput while the right button is held, and cleared by FireInferno when a
        /// mana drain fails.
        /// </summary>
        bool fire_;

        /// <summary>
        /// Static, so every mage controller shares one sound master.
        /// </summary>
        public static ISoundMaster Sound;

        /// <summary>
        /// Moved to the creature's position on each firing frame so the looping flame sound follows
        /// the mage.
        /// </summary>
        AudioEmitter flameSoundEmitter_ = new AudioEmitter();
        
        /// <summary>
        /// Constructor for Mage Controller.
        /// </summary>
        /// <param name="creature"></param>
        public MageControllerMouseKeyboard(Creature creature) : base(creature)
        {
        }

        /// <summary>
        /// Handle player input. 
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(InputState input)
        {
            // A dead mage is no longer updated, so its flame is put out here, which ends the sound
            // loop.
            if (ControllingCreature.State == CreatureState.Dead || ControllingCreature.Player == null)
            {
                // Clearing fire_ first makes FireInferno see a stop edge if the mage was firing,
                // so the frame shift is reset as well.
                fire_ = false;
                FireInferno();
                return;
            }

            // Without a player index the input is ignored, including movement.
            PlayerIndex? id = ControllingCreature.Player.XboxPlayerIndex;
            if (!id.HasValue)
                return;

            PlayerIndex index = ControllingCreature.Player.XboxPlayerIndex.Value;

            HandleMovement(input);
            MouseState mouseState = Mouse.GetState();
            // Fixed to PlayerIndex.Four, so the Space check below only fires the special for a
            // hero whose index is Four.
            PlayerIndex playerIndex = PlayerIndex.Four;

            Hero hero = ControllingCreature as Hero;

            if (mouseState.RightButton == ButtonState.Pressed)
            {
                // Starting needs mana strictly above MinManaInferno; once fire_ is set, holding
                // the button keeps it set whatever the mana, until DrainMana fails in FireInferno.
                if (!fire_ && ControllingCreature.Attributes.Mana > Constants.MinManaInferno)
                {
                    fire_ = true;
                }
            }
            else
            {
                fire_ = false;
            }

            // The normal attack is blocked while the flamethrower is active.
            if (!fire_ && mouseState.LeftButton == ButtonState.Pressed)
            {
                ControllingCreature.Attack();
            }


            if (input.IsNewKeyPress(Keys.Space, null) && playerIndex == index)
            {
                hero.ActivateSpecial();
            }
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            
            // While the hero is Dead no mana is drained here; HandleInput puts the flame out.
            if (ControllingCreature.State != CreatureState.Dead)
            {
                FireInferno();
            }
        }

        private void FireInferno()
        {
            bool fireStart = false;
            bool fireStop = false;
            // Mana is drained once per Update while firing; e.g. previousFire_ true and a failed
            // drain clear fire_, which gives a stop edge in this same call.
            if (fire_ && ControllingCreature.DrainMana(Constants.ManaCostInferno))
            {
                Hero hero = ControllingCreature as Hero;
                hero.BattleGear.ThrowFlames();
            }
            else
            {
                fire_ = false;
            }

            fireStart = !previousFire_ && fire_;
            fireStop = previousFire_ && !fire_;
            if (fireStop)
            {
                ControllingCreature.Animation.ResetConstantFrameShift();
                Sound.StopLoop();
            }
            if (fireStart)
            {
                ControllingCreature.Animation.SetConstantFrameShift(6);

                Sound.PlayLoop("flamethrower", flameSoundEmitter_); 
            }
            if (fire_)
            {
                flameSoundEmitter_.Position = new Vector3(ControllingCreature.Position.X,
                    ControllingCreature.Position.Y, 0);
                Sound.UpdateLoop(flameSoundEmitter_);
            }
            // Stored last so the next call can detect the next edge.
            previousFire_ = fire_;
        }
    }
}
