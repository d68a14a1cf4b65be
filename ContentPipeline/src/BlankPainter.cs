using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace ContentPipeline
{
    /// <summary>
    /// Paints blank placeholder art: a plain box with a lighter outline.
    /// </summary>
    internal static class BlankPainter
    {
        #region Painting

        /// <summary>
        /// Makes a texture of the given size, filled with one box.
        /// </summary>
        public static Texture2DContent MakeTexture(int width, int height, out PixelBitmapContent<Color> bitmap)
        {
            bitmap = new PixelBitmapContent<Color>(width, height);
            Texture2DContent texture = new Texture2DContent();
            texture.Mipmaps.Add(bitmap);
            return texture;
        }

        /// <summary>
        /// Fills the area with the colour and draws a 2 px outline in a lighter shade of it.
        /// </summary>
        public static void PaintBox(PixelBitmapContent<Color> bitmap, Rectangle area, Color fill)
        {
            Color line = Color.Lerp(fill, Color.White, 0.6f);
            line.A = 255;
            for (int y = area.Top; y < area.Bottom; y++)
            {
                for (int x = area.Left; x < area.Right; x++)
                {
                    bool edge = x < area.Left + 2 || x >= area.Right - 2 || y < area.Top + 2 || y >= area.Bottom - 2;
                    bitmap.SetPixel(x, y, edge ? line : fill);
                }
            }
        }

        #endregion
    }
}
