/*
 * Shows help pages that the player steps through: keyboard controls, gamepad controls and four
 * power-up pages. Each page is shown by one of two help components added to the screen. In Normal
 * mode it is a full screen with a background, a Back button and fade transitions. In the in-game
 * modes only the panel is drawn over the game, with a Close button; IngameAuto also adds a "Don't
 * show again" button and a blinking right arrow. Arrow keys, shoulder buttons and A/D page without
 * wrapping, while Tab and clicks outside the buttons page with wrap-around. The static
 * GameSettings must be assigned before DontShowAgain runs, because that method writes to it and
 * saves it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using AlroZa;
using AlroZa.Loader;
using AlroZa.Misc;
using AlroZa.ScreenComponents;
using MiroDor.Graphics;

using ScreenManagement;

namespace AlroZa.Screens
{
    internal class HelpScreen : GameScreen
    {
        /// <summary>
        /// Static and shared; only DontShowAgain writes to it and saves it.
        /// </summary>
        public static GameSettings GameSettings;

        /// <summary>
        /// Normal is the menu version; IngameAuto is the in-game version with the opt-out button,
        /// and IngamePause is the in-game version without it.
        /// </summary>
        public enum Mode
        {
            Normal, IngameAuto, IngamePause
        }

        /// <summary>
        /// The order matters: paging steps by plus or minus one, and DrawArrows and the paging
        /// methods treat KeyboardControls as first and PowerUpHelp4 as last.
        /// </summary>
        public enum View
        {
            KeyboardControls,
            Controls,
            PowerUpHelp1,
            PowerUpHelp2,
            PowerUpHelp3,
            PowerUpHelp4,
        }

        private Texture2D background_;
        private Texture2D panel_;
        private Texture2D buttonB_;
        private Texture2D buttonX_;
        private Texture2D arrow_;
        private SpriteFont font_;
        private Vector2 panelTopLeft_;
        private Rectangle backToMenuRectangle_;

        /// <summary>
        /// Starts at the default enum value, KeyboardControls.
        /// </summary>
        private View currentView_;
        private Mode mode_;
        /// <summary>
        /// True only when the screen is built in IngameAuto mode, and cleared once the last view is
        /// reached.
        /// </summary>
        private bool arrowBlink_;

        /// <summary>
        /// Set in DrawIngameButtons and read by the mouse hit tests, so they stay 0 until the first
        /// in-game draw.
        /// </summary>
        private int buttonPosY_;
        private int buttonBPosX_;
        private int buttonXPosX_;

        PowerUpHelp powerUpHelp_ = new PowerUpHelp();
        ControllerHelp controllerHelp_ = new ControllerHelp();

        public HelpScreen(Mode mode)
        {
            mode_ = mode;

            // Only Normal mode sets fade transition times.
            if (mode == Mode.Normal)
            {
                TransitionOnTime = TimeSpan.FromSeconds(0.3);
                TransitionOffTime = TimeSpan.FromSeconds(0.3);
            } 
            else if (mode == Mode.IngameAuto)
            {
                arrowBlink_ = true;
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();

            background_ = ContentManager.Load<Texture2D>("Graphics/Screens/localLobbyBackground");
            // 550 pixels high, or 600 in the in-game modes to make room for the button row.
            int panelHeight = 550;
            if (mode_ == Mode.IngameAuto || mode_ == Mode.IngamePause) panelHeight += 50;
            panel_ = TextureGenerator.CreateBorderedPanelTexture(ScreenManager.GraphicsDevice,
                950, panelHeight, Constants.PanelColor, Color.Khaki, Color.Khaki, Constants.PanelFrameSize);
            arrow_ = ContentManager.Load<Texture2D>("Graphics/Screens/arrow");
            buttonB_ = ContentManager.Load<Texture2D>("Graphics/Buttons/xboxControllerButtonB");
            buttonX_ = ContentManager.Load<Texture2D>("Graphics/Buttons/xboxControllerButtonX");
            font_ = ContentManager.Load<SpriteFont>("Fonts/nightshade18");

            // Centers the panel on (640, 360); e.g. a 950x550 panel gets its top-left corner at
            // (165, 85).
            panelTopLeft_ = new Vector2(640 - panel_.Width / 2, 360 - panel_.Height / 2);
            // A 50x50 click area around the Back button that DrawBackButton draws 10 pixels
            // further right and lower.
            backToMenuRectangle_ = new Rectangle(background_.Width - 140, background_.Height - 65, 50, 50);

            powerUpHelp_.TopLeft = panelTopLeft_;
            controllerHelp_.TopLeft = panelTopLeft_;

            // Adds the component for the starting view.
            SetupView();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // In the in-game modes the mouse cursor is shown only while PlayerState.MouseInUse is
            // set.
            if (gotFocus_)
            {
                if (mode_ == Mode.IngameAuto || mode_ == Mode.IngamePause)
                {
                    ScreenManager.Game.IsMouseVisible = PlayerState.MouseInUse;
                }
            }
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(
                SpriteSortMode.Immediate, // must use textures that get changed in dynamic texture atlas
                BlendState.AlphaBlend, 
                null, 
                null, 
                null, 
                null, 
                Resolution.GetTransformationMatrix()); 

            // Only Normal mode covers the screen with the background; the in-game modes leave the
            // game visible around the panel.
            if (mode_ == Mode.Normal) 
            {
                spriteBatch.Draw(background_, Vector2.Zero, Color.White);
                DrawBackButton(spriteBatch);
            }

            spriteBatch.Draw(panel_, 
                new Rectangle((int)panelTopLeft_.X, (int)panelTopLeft_.Y, panel_.Width, panel_.Height),
                Color.White);

            if (mode_ == Mode.IngameAuto || mode_ == Mode.IngamePause)
            {
                DrawIngameButtons(spriteBatch);
            }

            DrawArrows(spriteBatch, gameTime);

            spriteBatch.End();

            // Draw all screen components
            foreach (ScreenComponent sc in Components)
                sc.Draw();

            // Fades to black while the screen is moving in or out.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(TransitionPosition);
        }

        private void DrawBackButton(SpriteBatch spriteBatch)
        {
            int xPos = background_.Width - 130;
            int yPos = background_.Height - 55;

            spriteBatch.Draw(buttonB_,
                new Vector2(xPos, yPos),
                null,
                Color.White,
                0f,
                Vector2.Zero,
                0.4f,
                SpriteEffects.None,
                1f);

            spriteBatch.DrawString(font_,
                "Back",
                new Vector2(xPos + 40, yPos + 2),
                Color.White);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Cancel exits the screen, but the rest of this frame's input is still handled.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }

            // Moves back one page and stops at the first page.
            if (input.IsMenuLeft(ControllingPlayer) || input.IsNewButtonPress(Buttons.LeftShoulder, ControllingPlayer) ||
                input.IsNewKeyPress(Keys.A, ControllingPlayer))
            {
                SelectPreviousView();
            }

            if (input.IsMenuRight(ControllingPlayer) || input.IsNewButtonPress(Buttons.RightShoulder, ControllingPlayer) ||
                input.IsNewKeyPress(Keys.D, ControllingPlayer))
            {
                SelectNextView(false);
            }

            // Tab moves forward and wraps from the last page back to the first.
            if (input.IsNewKeyPress(Keys.Tab, ControllingPlayer))
            {
                SelectNextView(true);
            }

            // The X opt-out only works in IngameAuto, the mode where its button is drawn.
            if (mode_ == Mode.IngameAuto && input.IsNewButtonPress(Buttons.X, ControllingPlayer))
            {
                DontShowAgain();
            }

            HandleMouseInput(input);
        }

        private void DontShowAgain()
        {
            GameSettings.ShowIngameHelp = false;
            GameSettings.Save();
            
            ExitScreen();
        }

        private void HandleMouseInput(InputState input)
        {
            // Maps the mouse into the same virtual coordinates that Resolution's matrix uses for
            // drawing, so the hit rectangles line up with what is drawn.
            Vector2 mousePos = Resolution.Unproject(
                new Vector2(Mouse.GetState().X, Mouse.GetState().Y));
            Point mousePoint = new Point((int)mousePos.X, (int)mousePos.Y);

            if (input.IsNewLeftMouseButtonPress() || input.IsNewRightMouseButtonPress())
            {
                if (mode_ == Mode.Normal && backToMenuRectangle_.Contains(mousePoint))
                {
                    ExitScreen();
                    return;
                }

                // Each in-game button is hit-tested as a 32x32 square at its drawn top-left.
                int size = 32;
                Rectangle rectX = new Rectangle(buttonXPosX_, buttonPosY_, size, size);
                Rectangle rectB = new Rectangle(buttonBPosX_, buttonPosY_, size, size);

                // Checked in order: X in IngameAuto, then B in either in-game mode; any other
                // click, including in Normal mode outside Back, moves to the next page with
                // wrap-around.
                if (rectX.Contains(mousePoint) && mode_ == Mode.IngameAuto)
                {
                    DontShowAgain();
                    return;
                }
                else if (mode_ != Mode.Normal && rectB.Contains(mousePoint))
                {
                    ExitScreen();
                    return;
                }
                else 
                {
                    SelectNextView(true);
                }
            }
        }

        private void DrawArrows(SpriteBatch spriteBatch, GameTime gameTime)
        {
            float arrowRightScale = 0.5f;
            if (arrowBlink_)
            {
                // Grows from 0.5 up to just under 1.0 in cycles of 0.25 s; e.g. at 0.1 s, 4 % 10 =
                // 4, and 4 / 20 gives a scale of 0.7.
                arrowRightScale = 
                    0.5f + ((float)gameTime.TotalGameTime.TotalSeconds * 40 % 10) / 20;
            }

            // Both arrows sit 72 pixels below the panel top and 65 pixels in from its sides, with
            // their origin at the middle of the 100x100 source image.
            int arrowY = (int)panelTopLeft_.Y + 72;
            Vector2 posLeft = new Vector2(640 - panel_.Width / 2 + 65, arrowY);
            Vector2 posRight = new Vector2(640 + panel_.Width / 2 - 65, arrowY);
            Vector2 origin = new Vector2(50, 50);
            Rectangle rect = new Rectangle(0, 0, 100, 100);

            // The left arrow is the same image turned by pi; it is hidden on the first page, and
            // the right arrow is hidden on the last.
            if (currentView_ > View.KeyboardControls)
            {
                spriteBatch.Draw(arrow_, posLeft, rect, Color.White,
                    (float)Math.PI, origin, 0.5f, SpriteEffects.None, 0f);
            }
            if (currentView_ < View.PowerUpHelp4)
            {
                spriteBatch.Draw(arrow_, posRight, rect, Color.White,
                    0f, origin, arrowRightScale, SpriteEffects.None, 0f);
            }
        }

        private void DrawIngameButtons(SpriteBatch spriteBatch)
        {
            // Recomputed on every draw from the panel size, and kept for the mouse hit tests.
            buttonBPosX_ = 640 + panel_.Width / 2 - 132;
            buttonPosY_ = 360 + panel_.Height / 2 - 60;
            buttonXPosX_ = 640 - panel_.Width / 2 + 30;

            spriteBatch.Draw(buttonB_,
                new Vector2(buttonBPosX_, buttonPosY_),
                null,
                Color.White,
                0f,
                Vector2.Zero,
                0.4f,
                SpriteEffects.None,
                1f);

            spriteBatch.DrawString(font_,
                "Close",
                new Vector2(buttonBPosX_ + 40, buttonPosY_ + 2),
                Color.White);

            if (mode_ == Mode.IngameAuto)
            {
                spriteBatch.Draw(buttonX_,
                    new Vector2(buttonXPosX_, buttonPosY_),
                    null,
                    Color.White,
                    0f,
                    Vector2.Zero,
                    0.4f,
                    SpriteEffects.None,
                    1f);

                spriteBatch.DrawString(font_,
                    "Don't show again",
                    new Vector2(buttonXPosX_ + 40, buttonPosY_ + 2),
                    Color.White);
            }    

        }

        public void SelectNextView(bool loop)
        {
            // Without loop, paging stops at the last page; with loop, PowerUpHelp4 wraps to
            // KeyboardControls, and otherwise the view moves forward by one.
            if (currentView_ == View.PowerUpHelp4 && !loop)
                return;

            if (currentView_ == View.PowerUpHelp4 && loop != false)
            {
                currentView_ = View.KeyboardControls;
            }
            else
            {
                currentView_ = currentView_ + 1;
            }

            // stop blinking on the last view
            if (currentView_ == View.PowerUpHelp4)
            {
                arrowBlink_ = false;
            }

            SetupView();
        }
        public void SelectPreviousView()
        {
            // Paging backwards never wraps.
            if (currentView_ == View.KeyboardControls)
                return;

            currentView_ = currentView_ - 1;

            SetupView();
        }

        private void SetupView()
        {
            // Removes the last page's component first, because the two help objects are reused and
            // only their category changes.
            RemoveAllComponents();
            switch (currentView_)
            {
                case View.KeyboardControls:
                    controllerHelp_.HelpCategory = ControllerHelp.Category.Keyboard;
                    AddComponent(controllerHelp_);
                    break;
                case View.Controls:
                    controllerHelp_.HelpCategory = ControllerHelp.Category.Gamepad;
                    AddComponent(controllerHelp_);
                    break;
                case View.PowerUpHelp1:
                    powerUpHelp_.HelpCategory = PowerUpHelp.Category.Upgrades;
                    AddComponent(powerUpHelp_);
                    break;
                case View.PowerUpHelp2:
                    powerUpHelp_.HelpCategory = PowerUpHelp.Category.PowerUps;
                    AddComponent(powerUpHelp_);
                    break;
                case View.PowerUpHelp3:
                    powerUpHelp_.HelpCategory = PowerUpHelp.Category.Others;
                    AddComponent(powerUpHelp_);
                    break;
                case View.PowerUpHelp4:
                    powerUpHelp_.HelpCategory = PowerUpHelp.Category.BattleGear;
                    AddComponent(powerUpHelp_);
                    break;
                default:
                    break;
            }
        }
    }
}
