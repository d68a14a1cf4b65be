using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace ContentPipeline
{
    /// <summary>
    /// Writes a SpriteSheetContent in the layout SpriteSheetRuntime.SpriteSheetReader reads:
    /// rectangle count, rectangles (x, y, width, height), name count, names with their index, texture.
    /// </summary>
    [ContentTypeWriter]
    public class SpriteSheetWriter : ContentTypeWriter<SpriteSheetContent>
    {
        #region Writing

        /// <summary>
        /// Writes the sheet.
        /// </summary>
        protected override void Write(ContentWriter output, SpriteSheetContent value)
        {
            output.Write(value.Rectangles.Count);
            foreach (Rectangle r in value.Rectangles)
            {
                output.Write(r.X);
                output.Write(r.Y);
                output.Write(r.Width);
                output.Write(r.Height);
            }
            output.Write(value.Names.Count);
            foreach (var pair in value.Names)
            {
                output.Write(pair.Key);
                output.Write(pair.Value);
            }
            output.WriteObject(value.Texture);
        }

        /// <summary>
        /// The run-time reader of the sheet.
        /// </summary>
        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "SpriteSheetRuntime.SpriteSheetReader, SpriteSheetRuntime";
        }

        /// <summary>
        /// The run-time type of the sheet.
        /// </summary>
        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "SpriteSheetRuntime.SpriteSheet, SpriteSheetRuntime";
        }

        #endregion
    }
}
