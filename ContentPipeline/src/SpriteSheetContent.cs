using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace ContentPipeline
{
    /// <summary>
    /// A built sprite sheet: one texture, the sprites' rectangles, and the index of each sprite name.
    /// Loaded at run time by SpriteSheetRuntime.SpriteSheetReader.
    /// </summary>
    public class SpriteSheetContent
    {
        #region Properties

        /// <summary>
        /// The texture holding all sprites.
        /// </summary>
        public Texture2DContent Texture { get; set; }

        /// <summary>
        /// The area of each sprite, by index.
        /// </summary>
        public List<Rectangle> Rectangles { get; } = new List<Rectangle>();

        /// <summary>
        /// The sprite index of each name; several names may share one sprite.
        /// </summary>
        public Dictionary<string, int> Names { get; } = new Dictionary<string, int>();

        #endregion
    }
}
