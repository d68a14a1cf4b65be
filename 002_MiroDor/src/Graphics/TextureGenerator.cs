#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace MiroDor.Graphics
{
    /// <summary>
    /// Makes plain panel textures at run time.
    /// </summary>
    public static class TextureGenerator
    {
        #region Panels
        /// <summary>
        /// Creates a texture filled with one colour.
        /// </summary>
        public static Texture2D CreatePanelTexture(GraphicsDevice graphicsDevice, int width, int height, Color color)
        {
            return CreateBorderedPanelTexture(graphicsDevice, width, height, color, color, color, 0);
        }

        /// <summary>
        /// Creates a filled texture with a one pixel border.
        /// </summary>
        public static Texture2D CreateBorderedPanelTexture(GraphicsDevice graphicsDevice, int width, int height,
            Color fillColor, Color borderColor)
        {
            return CreateBorderedPanelTexture(graphicsDevice, width, height, fillColor, borderColor, borderColor, 1);
        }

        /// <summary>
        /// Creates a filled texture with a border of the given width. The border's colour goes
        /// from the outer colour at the edge to the inner colour next to the fill.
        /// </summary>
        /// <param name="graphicsDevice">The graphics device</param>
        /// <param name="width">Width in pixels</param>
        /// <param name="height">Height in pixels</param>
        /// <param name="fillColor">Colour inside the border</param>
        /// <param name="outerBorderColor">Border colour at the edge</param>
        /// <param name="innerBorderColor">Border colour next to the fill</param>
        /// <param name="borderWidth">Border width in pixels</param>
        public static Texture2D CreateBorderedPanelTexture(GraphicsDevice graphicsDevice, int width, int height,
            Color fillColor, Color outerBorderColor, Color innerBorderColor, int borderWidth)
        {
            Color[] data = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Distance to the nearest edge, 0 on the outermost pixels.
                    int edge = Math.Min(Math.Min(x, y), Math.Min(width - 1 - x, height - 1 - y));
                    if (edge >= borderWidth)
                        data[y * width + x] = fillColor;
                    else
                        data[y * width + x] = Color.Lerp(outerBorderColor, innerBorderColor,
                            borderWidth > 1 ? (float)edge / (borderWidth - 1) : 0f);
                }
            }

            Texture2D texture = new Texture2D(graphicsDevice, width, height);
            texture.SetData(data);
            return texture;
        }
        #endregion
    }
}
