// Stand-in for the SpriteSheet runtime of the XNA "SpriteSheet" sample (outside sample code, not served by any
// registry): a texture holding many sprites, each found by its index or its name.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    /// <summary>
    /// A texture packed with many sprites; each sprite has an index and a name.
    /// </summary>
    public class SpriteSheet
    {
        #region Fields

        private Texture2D texture_;
        private List<Rectangle> spriteRectangles_;
        private Dictionary<string, int> spriteNames_;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a sheet from its texture, the sprites' rectangles and the index of each name.
        /// </summary>
        public SpriteSheet(Texture2D texture, List<Rectangle> spriteRectangles, Dictionary<string, int> spriteNames)
        {
            texture_ = texture;
            spriteRectangles_ = spriteRectangles;
            spriteNames_ = spriteNames;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The texture holding all sprites.
        /// </summary>
        public Texture2D Texture
        {
            get { return texture_; }
        }

        /// <summary>
        /// The number of sprites in the sheet.
        /// </summary>
        public int SpriteCount
        {
            get { return spriteRectangles_.Count; }
        }

        #endregion

        #region Lookup

        /// <summary>
        /// The area of the texture holding the sprite with this index.
        /// </summary>
        public Rectangle SourceRectangle(int spriteIndex)
        {
            if (spriteIndex < 0 || spriteIndex >= spriteRectangles_.Count)
            {
                throw new ArgumentOutOfRangeException("spriteIndex", "Sprite index " + spriteIndex + " is not in the sheet.");
            }
            return spriteRectangles_[spriteIndex];
        }

        /// <summary>
        /// The area of the texture holding the sprite with this name; an unknown name throws.
        /// </summary>
        public Rectangle SourceRectangle(string spriteName)
        {
            int spriteIndex;
            if (spriteName == null || !spriteNames_.TryGetValue(spriteName, out spriteIndex))
            {
                throw new KeyNotFoundException("Sprite \"" + spriteName + "\" is not in the sheet.");
            }
            return spriteRectangles_[spriteIndex];
        }

        #endregion
    }
}
