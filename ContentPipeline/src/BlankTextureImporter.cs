using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace ContentPipeline
{
    /// <summary>
    /// Makes a blank placeholder texture from a one-line description (".blank" file):
    /// "width height [r g b a]", e.g. "64 64 90 90 160 255". The box is filled with the colour
    /// (default grey) and outlined in a lighter shade.
    /// </summary>
    [ContentImporter(".blank", DisplayName = "Blank Texture Importer", DefaultProcessor = "TextureProcessor")]
    public class BlankTextureImporter : ContentImporter<TextureContent>
    {
        #region Import

        /// <summary>
        /// Reads the description and paints the texture.
        /// </summary>
        public override TextureContent Import(string filename, ContentImporterContext context)
        {
            string[] parts = File.ReadAllText(filename).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 && parts.Length != 6)
            {
                throw new InvalidContentException("Expected \"width height [r g b a]\" in " + filename);
            }
            int[] values = Array.ConvertAll(parts, p => int.Parse(p, CultureInfo.InvariantCulture));
            Color fill = parts.Length == 6 ? new Color(values[2], values[3], values[4], values[5]) : new Color(96, 96, 96, 255);

            PixelBitmapContent<Color> bitmap;
            Texture2DContent texture = BlankPainter.MakeTexture(values[0], values[1], out bitmap);
            BlankPainter.PaintBox(bitmap, new Rectangle(0, 0, values[0], values[1]), fill);
            texture.Identity = new ContentIdentity(filename);
            return texture;
        }

        #endregion
    }
}
