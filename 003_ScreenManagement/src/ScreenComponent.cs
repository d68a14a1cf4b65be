/*
 * Serves as a base for parts of a game screen. Subclasses override Load, Update, Draw and
 * OnRemove: LoadComponent runs Load once, and OnRemove clears the loaded flag so a later
 * LoadComponent runs Load again. The text helpers draw centred, haloed, outlined or multi-line
 * text through Parent.ScreenManager.SpriteBatch, so Parent must be set and that batch already
 * begun before any of them is called. The spritesheet helpers turn a 1-based tile id into a source
 * rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ScreenManagement
{
    public class ScreenComponent
    {
        #region Members

        /// <summary>
        /// Set to true by LoadComponent and back to false by OnRemove.
        /// </summary>
        private bool loaded_;
        private GameScreen parent_;

        #endregion

        #region Constructor, Destructor and Load

        public GameScreen Parent
        {
            get{ return parent_;}
            set{

               // Assigning the screen it already has returns without changing anything.
               if(Parent == value)
               {
                  
                  return;
               }

               parent_ = value;
            }
        }

        public bool Loaded
        {
            get{ return loaded_;}
        }

        protected virtual void Load()
        {
        }

        /// <summary>
        /// Load runs only while loaded_ is false, so repeated calls do nothing until OnRemove
        /// resets the flag.
        /// </summary>
        public void LoadComponent()
        {
            if(loaded_ == false)
                Load();

            loaded_ = true;
        }

        #endregion

        #region Update and Draw

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw()
        {
        }

        #endregion

        #region Remove Function

        /// <summary>
        /// Overrides must call this base version, or the flag stays true and the next LoadComponent
        /// skips Load.
        /// </summary>
        public virtual void OnRemove()
        {
            loaded_ = false;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Each shorter overload forwards to the seven-argument version: a null backColor draws no
        /// halo, and false keeps vertical centring.
        /// </summary>
        public void DrawCenteredText(SpriteFont font, string text, Vector2 position, Color color)
        {
            DrawCenteredText(font, text, (int)position.X, (int)position.Y, color, null, false);
        }

        public void DrawCenteredText(SpriteFont font, string text, int posX, int posY, Color color)
        {
            DrawCenteredText(font, text, posX, posY, color, null, false);
        }

        public void DrawCenteredText(SpriteFont font, string text, int posX, int posY, Color color, bool noYCentering)
        {
            DrawCenteredText(font, text, posX, posY, color, null, noYCentering);
        }

        public void DrawCenteredText(SpriteFont font, string text, Vector2 position, Color color, Color backColor)
        {
            DrawCenteredText(font, text, (int)position.X, (int)position.Y, color, backColor, false);
        }

        public void DrawCenteredText(SpriteFont font, string text, int posX, int posY, Color color, Color backColor)
        {
            DrawCenteredText(font, text, posX, posY, color, backColor, false);
        }

        public void DrawCenteredText(SpriteFont font, string text, Vector2 position, Color color, Color? backColor, 
            bool noYCentering)
        {
            DrawCenteredText(font, text, (int)position.X, (int)position.Y, color, backColor, noYCentering);
        }

        public void DrawCenteredText(SpriteFont font, string text, int posX, int posY, Color color, Color? backColor, 
            bool noYCentering)
        {
            // The batch is read before the null check, so Parent must be set even when text is
            // null.
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

            if (text == null)
                return;

            int modPosY;

            // With noYCentering, posY is the top edge; otherwise half the text height is
            // subtracted, e.g. height 20 at posY 100 gives 90.
            if (noYCentering == true)
                modPosY = posY;
            else
                modPosY = (int)(posY - (font.MeasureString(text).Y / 2));

            // A string 60 wide at posX 200 starts at 170; X stays a float while Y was cut to an
            // int.
            float modPosX = posX - (font.MeasureString(text).X / 2);

            if (backColor != null)
            {
                // The halo takes the text's alpha, e.g. color.A 128 gives a of about 0.502 and
                // bakColor.A 128.
                float a = ((float)color.A) / 255.0f;

                Color bakColor = (Color)backColor;
                bakColor.A = (byte)(255.0f * a);

                // Four copies offset one pixel diagonally go first, so the main text lands on top
                // of them.
                spriteBatch.DrawString(font, text, new Vector2(modPosX + 1, modPosY + 1), bakColor);
                spriteBatch.DrawString(font, text, new Vector2(modPosX + 1, modPosY - 1), bakColor);
                spriteBatch.DrawString(font, text, new Vector2(modPosX - 1, modPosY + 1), bakColor);
                spriteBatch.DrawString(font, text, new Vector2(modPosX - 1, modPosY - 1), bakColor);
            }

            spriteBatch.DrawString(font, text, new Vector2(modPosX, modPosY), color);
        }

        /// <summary>
        /// Position is the top-left corner, not a centre; the four outline copies sit left, right,
        /// upper-left and upper-right.
        /// </summary>
        public void DrawOutlinedText( SpriteFont font, string text, Vector2 position, Color color, Color outlineColor)
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

            spriteBatch.DrawString(font, text, new Vector2(position.X - 1f, position.Y), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(position.X + 1f, position.Y), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(position.X - 1f, position.Y - 1f), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(position.X + 1f, position.Y - 1f), outlineColor);

            spriteBatch.DrawString(font, text, position, color);
        }

        /// <summary>
        /// Draws the specified text centered at the position and scales it down or up with a rotation.
        /// Can only draw text with one line.
        /// </summary>
        public void DrawCenteredText(SpriteFont font, string text, int posX, int posY, Microsoft.Xna.Framework.Color color, float scaling, float rotation)
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

            // Text 100x20 at scaling 0.5, centred on (300, 200), gives width 50, height 10 and loc
            // (275, 195); with a zero origin, rotation turns the text around loc.
            int width = (int)(font.MeasureString(text).X * scaling);
            int height = (int)(font.MeasureString(text).Y * scaling);

            Vector2 loc = new Vector2(( posX - (width / 2)) , ( posY - (height / 2)));

            spriteBatch.DrawString(font, text, loc, color, rotation, new Vector2(), scaling, SpriteEffects.None, 0);
        }

        public void DrawCenteredTextLines(SpriteFont font, string[] textLines, int spacing, Vector2 position, Color color)
        {
            DrawCenteredTextLines(font, textLines, spacing, (int)position.X, (int)position.Y, color);
        }

        public void DrawCenteredTextLines(SpriteFont font, string[] textLines, int spacing, int posX, int posY, Color color)
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

            if (textLines == null)
                return;

            // The block height is every measured line height plus spacing between lines: three
            // 20-high lines with spacing 4 give 72 - 4 = 68, so posY 100 starts at 66.
            float strHeight = 0f;
            foreach(string s in textLines)
            {
                strHeight += font.MeasureString(s).Y + spacing;
            }
            strHeight -= spacing;

            int modPtY = posY - (int)((strHeight) / 2f);
            int cur = modPtY;

            // Shadow alpha is the cube of the text alpha: 255 gives 1, 128 gives about 0.125, so
            // shadows fade faster than the text.
            float a = ((float)color.A) / 255.0f;
            Color shadowColor = new Microsoft.Xna.Framework.Color(0f, 0f, 0f, a * a * a);

            foreach (string s in textLines)
            {
                // draw text
                spriteBatch.DrawString(font, s, new Vector2((int)(posX - (font.MeasureString(s).X / 2f)-1f), (cur - 1f)), shadowColor);
                spriteBatch.DrawString(font, s, new Vector2((int)(posX - (font.MeasureString(s).X / 2f)-1f), (cur + 1f)), shadowColor);
                spriteBatch.DrawString(font, s, new Vector2((int)(posX - (font.MeasureString(s).X / 2f) + 1f), (cur - 1f)), shadowColor);
                spriteBatch.DrawString(font, s, new Vector2((int)(posX - (font.MeasureString(s).X / 2f) + 1f), (cur + 1f)), shadowColor);
                // The main line is drawn after its four diagonal shadow copies.
                spriteBatch.DrawString(font, s, new Vector2((int)(posX - (font.MeasureString(s).X / 2f)), cur), color);

                // The step uses font.LineSpacing, whereas the centring above used each line's
                // measured height.
                cur += spacing + font.LineSpacing;
            }

        }


        // finds and retrieves a specific rectangle in a spritesheet assuming sizes of 80x80 units
        public Rectangle GetRectangleInSpritesheet(Texture2D s, int id)
        {
            // Assumes 80x80 cells and a tile one cell high.
            return GetRectangleInSpritesheet(s, 80, 80, id, 1);
        }

        // finds and retrieves a specific rectangle in a spritesheet assuming sizes of 80x80 units
        public Rectangle GetRectangleInSpritesheet(Texture2D s, int id, int tileHeight)
        {
            return GetRectangleInSpritesheet(s, 80, 80, id, tileHeight);
        }

        /// <summary>
        /// Ids count from 1, left to right, then top to bottom.
        /// </summary>
        public Rectangle GetRectangleInSpritesheet(Texture2D s, int columnWidth, int rowHeight, int id, int tileHeight)
        {
            id--;

            // A sheet narrower than columnWidth gives 0 columns, and the division below throws
            // DivideByZeroException.
            int colsInSheet = s.Width / columnWidth;

            // For tall tiles the id names the bottom cell and the rectangle reaches upward: a
            // 400-wide sheet has 5 columns, id 12 becomes 11, row 2, column 1, and tileHeight 2
            // gives Y = 160 - 80 = 80.
            int Y = ((id / colsInSheet) * rowHeight) - ((rowHeight * (tileHeight - 1)));

            int X = (id % (colsInSheet)) * columnWidth;

            // For that example the result is (80, 80, 80, 160).
            return new Rectangle(X, Y, columnWidth, rowHeight * tileHeight);
        }

        #endregion
    }
}
