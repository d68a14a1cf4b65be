using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using ScreenManagement;
using MiroDor.Graphics;
using TorteNor;


namespace AlroZa.Creatures.Controller
{
    class StandardMouseKeyboardController : ICreatureController
    {
        protected Creature creature_;
        private bool isControllingHero_;

        public dCreatureControllerFinished CallbackFunction { get; set; }

        /// <summary>
        /// Gets and sets the controlled creature.
        /// </summary>
        public Creature ControllingCreature
        {
            get { return creature_; }

            set 
            { 
                creature_ = value;
                // Only ever set to true, so assigning a non-Hero later leaves the hero input
                // enabled.
                if (creature_ is Hero) isControllingHero_ = true;
            }
        }

        public ITargetSelector TargetSelector
        {
            get;
            set;
        }

        public StandardMouseKeyboardController(Creature creature)
        {
            this.ControllingCreature = creature;
        }
        
        /// <summary>
        /// Initialize PlayerController
        /// </summary>
        public virtual void Initialize(GameTime gameTime)
        {
        }

        /// <summary>
        /// Updates the the Creature the Controller controlls.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Handles mouse and keyboard input for controlling the character.
        /// </summary>
        /// <param name="input"></param>
        public virtual void HandleInput(InputState input)
        {
            // ignore input while the creature is dead
            if (ControllingCreature.State == CreatureState.Dead)
                return;

            // Movement runs first, so the mouse aim sets the orientation before an attack in the
            // same frame.
            HandleMovement(input);
            HandleOtherInput(input);
        }

        /// <summary>
        /// Handles other input than movement e.g. attack and special
        /// </summary>
        /// <param name="input"></param>
        protected void HandleOtherInput(InputState input)
        {
            if (isControllingHero_)
            {
                Hero player = ControllingCreature as Hero;

                // player only fires if mouse button is pressed and the player has enough resources
                if (Mouse.GetState().LeftButton == ButtonState.Pressed)
                {
                    // Checks the held button rather than a new press, so Attack is called on every
                    // input frame while it is down.
                    ControllingCreature.Attack(); 
                }

                // In the same frame a right click wins over Space.
                if (input.IsNewRightMouseButtonPress()) 
                {
                    player.FireSecondary();
                }
                else if(input.IsNewKeyPress(Keys.Space, null))
                {
                    player.ActivateSpecial();
                }
            }
        }

        /// <summary>
        /// Handles input for movement of the ControllingCreature.
        /// </summary>
        /// <param name="input"></param>
        protected void HandleMovement(InputState input)
        {
            KeyboardState keyboardState = Keyboard.GetState();
            Vector2 targetMovementVector = Vector2.Zero;

            // Opposite keys cancel each other out to 0 on that axis.
            if (keyboardState.IsKeyDown(Keys.Left) || keyboardState.IsKeyDown(Keys.A))
            {
                targetMovementVector.X -= 1;
            }
            if (keyboardState.IsKeyDown(Keys.Right) || keyboardState.IsKeyDown(Keys.D))
            {
                targetMovementVector.X += 1;
            }
            if ( keyboardState.IsKeyDown(Keys.Up) || keyboardState.IsKeyDown(Keys.W))
            {
                targetMovementVector.Y -= 1;
            }            
            if (keyboardState.IsKeyDown(Keys.Down) || keyboardState.IsKeyDown(Keys.S))
            {
                targetMovementVector.Y += 1;
            }

            // Treat length greater 1 as user pressed two directional keys at once
            if (targetMovementVector.Length() > 1) 
            {
                // Diagonal (1,-1) has length 1.414 and becomes (0.707,-0.707), so moving
                // diagonally is no faster.
                targetMovementVector.Normalize();
            }

            // Creature::TargetMovementVector is the target movement vector which is assigned
            // to the Creature::CurrentMovementVector to create the gameplay movement behaviour
            ControllingCreature.TargetMovementVector = targetMovementVector;

            // aim weapon at mouse position
            Vector2 weaponDirection = AlignWeapon();
            // A zero vector, with the cursor exactly over the hero, keeps the current orientation.
            if (weaponDirection != Vector2.Zero)
            {
                ControllingCreature.ChangeOrientation(weaponDirection);	
            }
        }

        /// <summary>
        /// Aligns the weapon to the mouse position. 
        /// </summary>
        /// <returns>New orientation of the player</returns>
        private Vector2 AlignWeapon()
        {
            MouseState mouseState = Mouse.GetState();

            // Scales the window mouse position into the space of GetScreenPosition, then turns it
            // into a vector from hero to cursor.
            Vector2 weaponDirection = new Vector2(mouseState.X, Mouse.GetState().Y);
            
            // scale the mouse position by the current zoom factor of the viewport
            weaponDirection *= ScreenComponents.ViewportDrawer.CurrentZoomFactor;

            Vector2 playerScreenPosition = ScreenComponents.ViewportDrawer.GetScreenPosition(ControllingCreature.Position);
            weaponDirection -= playerScreenPosition;

            // PositionOffset.X shifts across the aim line and Y shifts along it. Only this branch
            // returns a normalized vector. For example, aim (100,0) with offset (10,5) gives
            // offsetV = 10*(0,1) + 5*(1,0) = (5,10), so (105,10) is normalized.
            var diffParallel = ControllingCreature.EquippedWeapon.PositionOffset;
            if (diffParallel.X != 0)
            {
                Vector2 weaponDirNormal = weaponDirection;
                weaponDirNormal.Normalize();

                Vector2 weaponDirTrans = new Vector2(-weaponDirection.Y, weaponDirection.X);
                weaponDirTrans.Normalize();

                Vector2 offsetV = diffParallel.X * weaponDirTrans + diffParallel.Y * weaponDirNormal;

                Vector2 newWeaponDir = weaponDirection + offsetV;

                newWeaponDir.Normalize();

                return newWeaponDir;
            }

            return weaponDirection;
        }
    }
}
