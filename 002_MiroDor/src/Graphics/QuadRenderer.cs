#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace MiroDor.Graphics
{
    /// <summary>
    /// Draws one quad over the whole viewport with the effect the caller has applied.
    /// </summary>
    public static class QuadRenderer
    {
        #region Fields
        // Clip space corners; texture V runs downwards, so the top of the viewport is V = 0.
        private static readonly VertexPositionTexture[] vertices_ = new VertexPositionTexture[]
        {
            new VertexPositionTexture(new Vector3(-1f, 1f, 0f), new Vector2(0f, 0f)),
            new VertexPositionTexture(new Vector3(1f, 1f, 0f), new Vector2(1f, 0f)),
            new VertexPositionTexture(new Vector3(-1f, -1f, 0f), new Vector2(0f, 1f)),
            new VertexPositionTexture(new Vector3(1f, -1f, 0f), new Vector2(1f, 1f))
        };

        // Two clockwise triangles.
        private static readonly short[] indices_ = new short[] { 0, 1, 2, 2, 1, 3 };
        #endregion

        #region Rendering
        /// <summary>
        /// Draws the full-viewport quad. The effect pass must be applied before.
        /// </summary>
        /// <param name="graphicsDevice">The graphics device</param>
        public static void Render(GraphicsDevice graphicsDevice)
        {
            graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices_, 0, 4, indices_, 0, 2);
        }
        #endregion
    }
}
