#region Using Statements
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace MiroDor.Graphics
{
    /// <summary>
    /// Text drawing helpers for a SpriteBatch that is already begun. They draw the same way as
    /// ScreenComponent's text methods.
    /// </summary>
    public static class TextDrawing
    {
        #region Centered Text
        /// <summary>
        /// Draws the text centred on the position.
        /// </summary>
        public static void DrawCenteredText(this SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position,
            Color color)
        {
            DrawCenteredText(spriteBatch, font, text, position, color, null, false);
        }

        /// <summary>
        /// Draws the text centred on the position, outlined in the back colour.
        /// </summary>
        public static void DrawCenteredText(this SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position,
            Color color, Color backColor)
        {
            DrawCenteredText(spriteBatch, font, text, position, color, backColor, false);
        }

        /// <summary>
        /// Draws the text centred on the position, outlined in the back colour.
        /// </summary>
        public static void DrawCenteredText(this SpriteBatch spriteBatch, SpriteFont font, string text, int posX, int posY,
            Color color, Color backColor)
        {
            DrawCenteredText(spriteBatch, font, text, new Vector2(posX, posY), color, backColor, false);
        }

        /// <summary>
        /// Draws the text centred on the position. A back colour, if given, outlines it and takes
        /// the text's alpha. With noYCentering the position's Y is the top of the text.
        /// </summary>
        public static void DrawCenteredText(this SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position,
            Color color, Color? backColor, bool noYCentering)
        {
            if (text == null)
                return;

            Vector2 size = font.MeasureString(text);
            int posY = (int)position.Y;
            int modPosY = noYCentering ? posY : (int)(posY - (size.Y / 2));
            float modPosX = (int)position.X - (size.X / 2);

            // Four copies in the back colour, one pixel off diagonally, make the outline.
            if (backColor != null)
            {
                Color bakColor = (Color)backColor;
                bakColor.A = (byte)(255.0f * (color.A / 255.0f));

                spriteBatch.DrawString(font, text, new Vector2(modPosX + 1, modPosY + 1), bakColor);
                spriteBatch.DrawString(font, text, new Vector2(modPosX + 1, modPosY - 1), bakColor);
                spriteBatch.DrawString(font, text, new Vector2(modPosX - 1, modPosY + 1), bakColor);
                spriteBatch.DrawString(font, text, new Vector2(modPosX - 1, modPosY - 1), bakColor);
            }

            spriteBatch.DrawString(font, text, new Vector2(modPosX, modPosY), color);
        }

        /// <summary>
        /// Draws one line of text centred on the position, scaled and rotated. The rotation turns
        /// about the text's top-left corner.
        /// </summary>
        public static void DrawCenteredText(this SpriteBatch spriteBatch, SpriteFont font, string text, int posX, int posY,
            Color color, float scaling, float rotation)
        {
            Vector2 size = font.MeasureString(text) * scaling;
            Vector2 location = new Vector2(posX - (int)size.X / 2, posY - (int)size.Y / 2);

            spriteBatch.DrawString(font, text, location, color, rotation, Vector2.Zero, scaling, SpriteEffects.None, 0);
        }
        #endregion

        #region Outlined Text
        /// <summary>
        /// Draws the text at the position (top-left) with a one pixel outline.
        /// </summary>
        public static void DrawOutlinedText(this SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position,
            Color color, Color outlineColor)
        {
            spriteBatch.DrawString(font, text, new Vector2(position.X - 1f, position.Y), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(position.X + 1f, position.Y), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(position.X - 1f, position.Y - 1f), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(position.X + 1f, position.Y - 1f), outlineColor);

            spriteBatch.DrawString(font, text, position, color);
        }
        #endregion

        #region Text Checks
        /// <summary>
        /// Removes the characters the font has no glyph for, because SpriteFont throws on them.
        /// Line breaks stay, as SpriteFont handles them itself.
        /// </summary>
        /// <param name="font">The font the text will be drawn with</param>
        /// <param name="text">The text to check</param>
        /// <param name="ignoreDefaultCharacter">If false and the font has a default character,
        /// which it draws in place of missing glyphs, the text is returned unchanged</param>
        /// <returns>The text without the characters the font lacks</returns>
        public static string RemoveIncompatibleChars(SpriteFont font, string text, bool ignoreDefaultCharacter)
        {
            if (!ignoreDefaultCharacter && font.DefaultCharacter.HasValue)
                return text;

            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c == '\n' || c == '\r' || font.Characters.Contains(c))
                    result.Append(c);
            }
            return result.ToString();
        }
        #endregion
    }
}
