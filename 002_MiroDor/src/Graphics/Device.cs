#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace MiroDor.Graphics
{
    /// <summary>
    /// Graphics device helpers.
    /// </summary>
    public static class Device
    {
        #region Render Targets
        /// <summary>
        /// Copies the render target's pixels into a new texture, which stays valid after the
        /// render target is disposed. The render target must not be set on the device.
        /// </summary>
        /// <param name="graphicsDevice">The graphics device</param>
        /// <param name="renderTarget">The render target to copy</param>
        /// <returns>A new texture of the same size and format</returns>
        public static Texture2D CopyRenderTargetToTexture(GraphicsDevice graphicsDevice, RenderTarget2D renderTarget)
        {
            Color[] data = new Color[renderTarget.Width * renderTarget.Height];
            renderTarget.GetData(data);

            Texture2D texture = new Texture2D(graphicsDevice, renderTarget.Width, renderTarget.Height, false,
                renderTarget.Format);
            texture.SetData(data);
            return texture;
        }
        #endregion
    }
}
