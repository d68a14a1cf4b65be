// Stand-in for the content reader of the XNA "SpriteSheet" sample (outside sample code): loads a SpriteSheet
// written by ContentPipeline's SpriteSheetWriter through ContentManager.Load<SpriteSheet>.
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpriteSheetRuntime
{
    /// <summary>
    /// Reads a SpriteSheet: the sprites' rectangles, their names, then the texture.
    /// </summary>
    public class SpriteSheetReader : ContentTypeReader<SpriteSheet>
    {
        #region Reading

        /// <summary>
        /// Reads the sheet from the compiled asset.
        /// </summary>
        protected override SpriteSheet Read(ContentReader input, SpriteSheet existingInstance)
        {
            List<Rectangle> spriteRectangles;
            Dictionary<string, int> spriteNames;
            ReadSprites(input, out spriteRectangles, out spriteNames);
            Texture2D texture = input.ReadObject<Texture2D>();
            return new SpriteSheet(texture, spriteRectangles, spriteNames);
        }

        /// <summary>
        /// Reads the rectangles and the name index; shared with the tests, which have no graphics device.
        /// </summary>
        internal static void ReadSprites(BinaryReader input, out List<Rectangle> spriteRectangles, out Dictionary<string, int> spriteNames)
        {
            int count = input.ReadInt32();
            spriteRectangles = new List<Rectangle>(count);
            for (int i = 0; i < count; i++)
            {
                spriteRectangles.Add(new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32()));
            }
            int nameCount = input.ReadInt32();
            spriteNames = new Dictionary<string, int>(nameCount);
            for (int i = 0; i < nameCount; i++)
            {
                string name = input.ReadString();
                spriteNames[name] = input.ReadInt32();
            }
        }

        #endregion
    }
}
