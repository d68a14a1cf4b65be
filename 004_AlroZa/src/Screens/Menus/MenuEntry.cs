/*
 * Holds one menu line's text, position, id, info string and description, and exposes one event per
 * input action, which the owning screen raises through the matching On method. The entry draws
 * itself as outlined text. Colors, font and sprite batch come from Parent, so Parent must be set
 * before Draw, GetHeight or GetWidth is called, and Draw expects that sprite batch to be begun
 * already.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using MiroDor.Graphics;

namespace AlroZa.Screens.Menus
{
    class MenuEntry
    {
        protected int id_;
        protected string text_;
        protected Vector2 position_;
        protected string info_;
        protected String description_;

        public int Id { get { return id_; } set { id_ = value; } }
        public String Text { get { return text_; } set { text_ = value; } }
        public Vector2 Position { get { return position_; } set { position_ = value; } }

        public String Info { get { return info_; } set { info_ = value; } }
        public String Description { get { return description_; } set { description_ = value; } }

        /// <summary>
        /// Supplies the colors, the entry font and the ScreenManager; the constructor sets it.
        /// </summary>
        public MenuScreen Parent { get; set; }

        public MenuEntry(MenuScreen parent, string text)
        {
            Parent = parent;
            this.text_ = text;
        }

        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Each On method raises its event with the given player index and does nothing when no
        /// handler is attached.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        public event EventHandler<PlayerIndexEventArgs> ActionX;

        protected internal virtual void OnActionXEntry(PlayerIndex playerIndex)
        {
            if (ActionX != null)
                ActionX(this, new PlayerIndexEventArgs(playerIndex));
        }

        public event EventHandler<PlayerIndexEventArgs> ActionY;

        protected internal virtual void OnActionYEntry(PlayerIndex playerIndex)
        {
            if (ActionY != null)
                ActionY(this, new PlayerIndexEventArgs(playerIndex));
        }

        public event EventHandler<PlayerIndexEventArgs> ActionLB;

        protected internal virtual void OnActionLBEntry(PlayerIndex playerIndex)
        {
            if (ActionLB != null)
                ActionLB(this, new PlayerIndexEventArgs(playerIndex));
        }

        public event EventHandler<PlayerIndexEventArgs> ActionRB;

        protected internal virtual void OnActionRBEntry(PlayerIndex playerIndex)
        {
            if (ActionRB != null)
                ActionRB(this, new PlayerIndexEventArgs(playerIndex));
        }


        public event EventHandler<PlayerIndexEventArgs> KeyLeft;

        protected internal virtual void OnKeyLeft(PlayerIndex playerIndex)
        {
            if (KeyLeft != null)
                KeyLeft(this, new PlayerIndexEventArgs(playerIndex));
        }

        public event EventHandler<PlayerIndexEventArgs> KeyRight;

        protected internal virtual void OnKeyRight(PlayerIndex playerIndex)
        {
            if (KeyRight != null)
                KeyRight(this, new PlayerIndexEventArgs(playerIndex));
        }

        /// <summary>
        /// Empty hook for subclasses; FancyMenuScreen calls it every update, with isSelected true
        /// only for the highlighted entry of an active screen.
        /// </summary>
        public virtual void Update(bool isSelected, GameTime gameTime)
        {
        }

        public virtual void Draw(bool isSelected, GameTime gameTime)
        {
            // A selected entry uses the parent's selected color; the outline color does not depend
            // on selection.
            Color color = isSelected ? Parent.SelectedMenuEntryColor : Parent.MenuEntryColor;
            Color outlineColor = Color.Black;


            var screenManager = Parent.ScreenManager;

            var spriteBatch = screenManager.SpriteBatch;
            var font = Parent.MenuEntryFont;

            // Putting the vertical origin at half the line spacing makes position_ the left edge
            // and vertical middle of the text, and LineSpacing/2 is integer division, so 41 gives
            // 20.
            var origin = new Vector2(0, font.LineSpacing / 2);

            // Four black copies offset one pixel diagonally, drawn under the colored text, form
            // the outline.
            spriteBatch.DrawString(font, text_, new Vector2(position_.X - 1, position_.Y + 1), outlineColor, 0,
                                   origin, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text_, new Vector2(position_.X - 1, position_.Y - 1), outlineColor, 0,
                                   origin, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text_, new Vector2(position_.X + 1, position_.Y + 1), outlineColor, 0,
                                   origin, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text_, new Vector2(position_.X + 1, position_.Y - 1), outlineColor, 0,
                                   origin, 1, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text_, position_, color, 0,
                                   origin, 1, SpriteEffects.None, 0);
        }

        
        /// <summary>
        /// The entry font's line spacing, which FancyMenuScreen uses as the vertical step from one
        /// entry to the next.
        /// </summary>
        public virtual int GetHeight()
        {
            return Parent.MenuEntryFont.LineSpacing;
        }

 
        /// <summary>
        /// The measured width of Text is truncated to an int for centering, so a measured 200.7
        /// gives 200.
        /// </summary>
        public virtual int GetWidth()
        {
            return (int)Parent.MenuEntryFont.MeasureString(Text).X;
        }
    }
}
