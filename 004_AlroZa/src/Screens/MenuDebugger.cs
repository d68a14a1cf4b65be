/*
 * A debugging screen that switches between a live creature view and a sprite sheet viewer.
 * LoadContent initializes the playfield and starts in the creature view. ShowCreatures builds
 * fresh creature and projectile managers and wires them into Playfield and the static GameObject
 * and Projectile references. SwitchView clears all components and then builds the other view.
 * Gamepad input can pause, force all creatures to attack, toggle creature debugging, or switch the
 * view.
 */
using System;
using TorteNor;
using AlroZa.ScreenComponents;
using AlroZa.ScreenComponents.Debugging;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
using Microsoft.Xna.Framework.Input;

namespace AlroZa.Screens
{
    class MenuDebugger : GameScreen
    {
        public MenuDebugger()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0.3);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.3);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            gameFont_ = base.ContentManager.Load<SpriteFont>("Fonts/gamefont");
            Playfield.Initialize();
            ShowCreatures();
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // ControllingPlayer.Value throws if the screen was added without a controlling player.
            int playerIndex = (int)ControllingPlayer.Value;

            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            PlayerIndex player;
            // This counts as a disconnect only when the pad was connected before, so a pad that
            // was never plugged in does not pause the game.
            bool gamePadDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[playerIndex];
            // The else-if chain handles at most one action per call, and the button checks with
            // null accept a press from any pad.
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new Menus.PauseMenuScreen(), ControllingPlayer);
            }
            else if (input.IsNewButtonPress(Buttons.A, null, out player))
            {
                //all creatures attack
                Playfield.CreatureManager.ForceAllAttack();
            }
            else if (input.IsNewButtonPress(Buttons.Y, null, out player))
            {
                Playfield.CreatureManager.DebugCreatures = !Playfield.CreatureManager.DebugCreatures;
            }
            else if (input.IsNewButtonPress(Buttons.RightShoulder, null, out player))
            {
                SwitchView();
            }

        }

        public void ShowCreatures()
        {

            // Each call makes a new manager from the shared CreaturePool, so switching back
            // rebuilds the creature view from scratch with a CreaturePresenter added as spawner.
            CreatureManager manager = new CreatureManager(Playfield.CreaturePool);
            manager.Reset();
            manager.DebugCreatures = true;
            manager.AddSpawner(new CreaturePresenter());
            Playfield.CreatureManager = manager;
            Playfield.ProjectileManager = new GameObjectManager<Projectile>(Playfield.ProjectilePool, @"Graphics/Spritesheets/projectiles");
            this.AddComponent(Playfield.CreatureManager);
            this.AddComponent(Playfield.ProjectileManager);
            Projectile.PlayfieldBoundary = Playfield.Boundary;
            // These static references are replaced on every call, so they follow the newly created
            // manager.
            GameObject.TeamMembers = Playfield.CreatureManager.TeamMembers;
            GameObject.CreaturesAround = Playfield.CreatureManager.Creatures;
            currentView_ = DebuggingView.Creatures;
        }

        public void ShowSpriteDebugger()
        {
            SpriteSheetDebugger debugger = new SpriteSheetDebugger();
            this.AddComponent(debugger);
            currentView_ = DebuggingView.Spritesheets;
        }

        public void SwitchView()
        {
            // Clearing first keeps the old view's components from staying on screen beside the new
            // ones.
            RemoveAllComponents();

            switch (currentView_)
            {
                case DebuggingView.Creatures:
                    ShowSpriteDebugger();
                    break;
                case DebuggingView.Spritesheets:
                    ShowCreatures();
                    break;
            }
        }

        private enum DebuggingView
        {
            Creatures,
            Spritesheets
        }
        private DebuggingView currentView_ = DebuggingView.Creatures;
        private SpriteFont gameFont_;

    }

}
