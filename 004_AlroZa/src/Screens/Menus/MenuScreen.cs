using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using        Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ScreenManagement;

namespace AlroZa.Screens.Menus
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        /// <summary>
        /// Read only in LoadContent, so a change shows on the next menu that loads, not on menus
        /// already open.
        /// </summary>
        public static bool ShowMouseCursor = false;

        #region Fields

        protected List<MenuEntry> menuEntries_ = new List<MenuEntry>();
        protected int selectedEntry_ = 0;
        protected string menuTitle_;

        protected Vector2 firstEntryPosition_ = new Vector2(0, 480);
        protected Vector2 titlePosition_ = new Vector2(640, 400);

        public Vector2 FirstEntryPosition { get { return firstEntryPosition_; } set { firstEntryPosition_ = value; } }
        public Vector2 TitlePosition { get { return titlePosition_; } set { titlePosition_ = value; } }

        public SpriteFont TitleFont { get; set; }
        public SpriteFont MenuEntryFont { get; set; }
        public Color TitleColor { get; set; }
        public Color MenuEntryColor { get; set; }
        public Color SelectedMenuEntryColor { get; set; }

        #endregion

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries_; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            // Default colours are set here so a subclass constructor, which runs after this one,
            // can replace them.
            menuTitle_ = menuTitle;
             
             this.TitleColor = new Color(192, 192, 192);
                this.MenuEntryColor = new Color(192, 192, 192);
                this.SelectedMenuEntryColor = Color.Cyan;

        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // Both fonts default to the manager font. A subclass that loads its own fonts must do
            // so after calling base.LoadContent, or they are overwritten here.
            TitleFont = ScreenManager.Font;
            MenuEntryFont = ScreenManager.Font;
            ScreenManager.Game.IsMouseVisible = ShowMouseCursor;
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            HandleMouseInput(input);
            // Mouse input is read first, then keyboard and gamepad in the same frame. Up and down
            // wrap around: with five entries, up from 0 goes to 4 and down from 4 goes to 0.
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry_--;

                if (selectedEntry_ < 0)
                    selectedEntry_ = menuEntries_.Count - 1;
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry_++;

                if (selectedEntry_ >= menuEntries_.Count)
                    selectedEntry_ = 0;
            }

            // Only one of the actions below runs per frame, checked in this order, so left and
            // right win over select.
            PlayerIndex playerIndex;
            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            if (input.IsMenuLeft(ControllingPlayer, out playerIndex))
            {
                OnKeyLeft(selectedEntry_, playerIndex);
                return;
            }
            else if (input.IsMenuRight(ControllingPlayer, out playerIndex))
            {
                OnKeyRight(selectedEntry_, playerIndex);
                return;
            }
            else if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry_, playerIndex);
                return;
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
                return;
            } else if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out playerIndex)){
                OnActionX(selectedEntry_, playerIndex);
                return;
            } else if (input.IsNewButtonPress(Buttons.Y, ControllingPlayer, out playerIndex)){
                OnActionY(selectedEntry_, playerIndex);
                return;
            } else if (input.IsNewButtonPress(Buttons.LeftShoulder, ControllingPlayer, out playerIndex)){
                OnActionLB(selectedEntry_, playerIndex);
                return;
            } else if (input.IsNewButtonPress(Buttons.RightShoulder, ControllingPlayer, out playerIndex)){
                OnActionRB(selectedEntry_, playerIndex);
                return;
            }
        }


        public void HandleMouseInput(InputState input)
        {
            MouseState mouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();
            // The cursor is mapped back through the resolution transform so it matches entry
            // positions, which Draw places with that same transform.
            Vector2 mousePos = MiroDor.Graphics.Resolution.Unproject(new Vector2(mouseState.X, Microsoft.Xna.Framework.Input.Mouse.GetState().Y));
            Point p = new Point((int)mousePos.X, (int)mousePos.Y);

            // Hover changes the selection only when the mouse has moved. A still cursor never
            // takes the selection back from the keyboard.
            if (input.MouseDelta != Vector2.Zero)
            {
                for (int i = 0; i < menuEntries_.Count; i++)
                {
                    MenuEntry item = menuEntries_[i];
                    // The hit box runs right from Position.X and is centred vertically on
                    // Position.Y. An entry at (600, 480) that is 100 wide and 30 high covers x 600
                    // to 700 and y 465 to 495.
                    Rectangle r = new Rectangle(
                        (int)item.Position.X, 
                        (int)item.Position.Y - item.GetHeight() / 2, 
                        item.GetWidth(), 
                        item.GetHeight());

                    if (r.Contains(p))
                    {
                        selectedEntry_ = i;
                        break;
                    }
                }
            }
            
            // Any new left or right click selects the current entry, wherever the cursor is, and
            // reports it as PlayerIndex.Four. There is no return here, so keyboard and gamepad
            // input is still handled this frame.
            if (input.IsNewLeftMouseButtonPress() || input.IsNewRightMouseButtonPress())
            {
                OnSelectEntry(selectedEntry_, PlayerIndex.Four);
            }
            
        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries_[entryIndex].OnSelectEntry(playerIndex);
        }


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        protected virtual void OnActionX(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries_[entryIndex].OnActionXEntry(playerIndex);
        }

        protected virtual void OnActionY(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries_[entryIndex].OnActionYEntry(playerIndex);
        }

        protected virtual void OnActionLB(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries_[entryIndex].OnActionLBEntry(playerIndex);
        }

        protected virtual void OnActionRB(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries_[entryIndex].OnActionRBEntry(playerIndex);
        }

        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected virtual void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        protected virtual void OnKeyLeft(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries_[entryIndex].OnKeyLeft(playerIndex);
        }

        protected virtual void OnKeyRight(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries_[entryIndex].OnKeyRight(playerIndex);
        }


        /// <summary>
        /// Allows the screen the chance to position the menu entries. By default
        /// all menu entries are lined up in a vertical list.
        /// </summary>
        protected virtual void UpdateMenuEntryLocations()
        {
            // Entries stack downward from firstEntryPosition_.Y, each moved by the height of the
            // one above. Starting at 480 with entries 30 high gives 480, 510, 540.
            Vector2 position = new Vector2(firstEntryPosition_.X,firstEntryPosition_.Y);

            for (int i = 0; i < menuEntries_.Count; i++)
            {
                MenuEntry menuEntry = menuEntries_[i];

                // set the entry x
                position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 - menuEntry.GetWidth() / 2;

                // Each entry is centred on the title's X, so moving TitlePosition moves the whole
                // menu sideways.
                position.X = titlePosition_.X - menuEntry.GetWidth() / 2;

                menuEntry.Position = position;
                position.Y += menuEntry.GetHeight();
            }
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries_.Count; i++)
            {
                // Only the selected entry is told it is selected, and only while this screen is
                // active.
                bool isSelected = IsActive && (i == selectedEntry_);
                menuEntries_[i].Update(isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // make sure our entries are in the right place before we draw them
            UpdateMenuEntryLocations();

            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = TitleFont;

            // Immediate mode draws in call order, which the title outline below depends on. The
            // resolution matrix scales all of this to the actual screen.
            spriteBatch.Begin( SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null , null , MiroDor.Graphics.Resolution.GetTransformationMatrix() );

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries_.Count; i++)
            {
                MenuEntry menuEntry = menuEntries_[i];

                bool isSelected = IsActive && (i == selectedEntry_);

                menuEntry.Draw(isSelected, gameTime);
            }

            // Half the measured size as origin centres the title on titlePosition_, and the 1.25
            // scale grows it around that centre.
            Vector2 titleOrigin = font.MeasureString(menuTitle_) / 2;
            Color titleColor = TitleColor;
            float titleScale = 1.25f;

            Color sdwColor = Color.Black;
            float outlineSpacing = 1f;

            // Four black copies, offset by one pixel diagonally, are drawn before the coloured
            // text so that they show as an outline around it.
            spriteBatch.DrawString(font, menuTitle_, new Vector2(titlePosition_.X - outlineSpacing, titlePosition_.Y - outlineSpacing), sdwColor, 0, titleOrigin, titleScale, SpriteEffects.None, 0);
             spriteBatch.DrawString(font, menuTitle_, new Vector2(titlePosition_.X - outlineSpacing, titlePosition_.Y + outlineSpacing), sdwColor, 0, titleOrigin, titleScale, SpriteEffects.None, 0);
             spriteBatch.DrawString(font, menuTitle_, new Vector2(titlePosition_.X + outlineSpacing, titlePosition_.Y - outlineSpacing), sdwColor, 0, titleOrigin, titleScale, SpriteEffects.None, 0);
             spriteBatch.DrawString(font, menuTitle_, new Vector2(titlePosition_.X + outlineSpacing, titlePosition_.Y + outlineSpacing), sdwColor, 0, titleOrigin, titleScale, SpriteEffects.None, 0);

            spriteBatch.DrawString(font, menuTitle_, titlePosition_, titleColor, 0, titleOrigin, titleScale, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
