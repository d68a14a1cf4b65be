#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace MiroDor.Graphics
{
    /// <summary>
    /// The game draws on a virtual 1280x720 screen. Resolution scales it onto the window and
    /// letterboxes it, keeping its 16:9 aspect.
    /// </summary>
    public static class Resolution
    {
        #region Fields
        private const int virtualWidth_ = 1280;
        private const int virtualHeight_ = 720;

        private static GraphicsDeviceManager graphics_;
        // The letterboxed part of the window that shows the virtual screen.
        private static Viewport viewport_ = new Viewport(0, 0, virtualWidth_, virtualHeight_);
        private static Matrix scaleMatrix_ = Matrix.Identity;
        #endregion

        #region Setup
        /// <summary>
        /// Keeps the graphics device manager. Called in the Game constructor, before the device
        /// exists, so the device is not touched here.
        /// </summary>
        /// <param name="graphics">The game's graphics device manager</param>
        public static void Init(ref GraphicsDeviceManager graphics)
        {
            graphics_ = graphics;
        }

        /// <summary>
        /// Switches between full screen (the display's current mode) and a 1280x720 window.
        /// </summary>
        /// <param name="fullscreen">Whether to use the full screen</param>
        public static void SetupScreen(bool fullscreen)
        {
            if (fullscreen)
            {
                DisplayMode mode = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
                graphics_.PreferredBackBufferWidth = mode.Width;
                graphics_.PreferredBackBufferHeight = mode.Height;
            }
            else
            {
                graphics_.PreferredBackBufferWidth = virtualWidth_;
                graphics_.PreferredBackBufferHeight = virtualHeight_;
            }
            graphics_.IsFullScreen = fullscreen;
            graphics_.ApplyChanges();
        }

        /// <summary>
        /// Fits the virtual screen into a window of the given size: the largest 16:9 area,
        /// centred, and the matrix that scales virtual coordinates onto it.
        /// </summary>
        /// <param name="width">The window (back buffer) width in pixels</param>
        /// <param name="height">The window (back buffer) height in pixels</param>
        internal static void SetScreenSize(int width, int height)
        {
            float aspect = (float)virtualWidth_ / virtualHeight_;

            int viewWidth = width;
            int viewHeight = (int)(width / aspect + 0.5f);
            if (viewHeight > height)
            {
                viewHeight = height;
                viewWidth = (int)(height * aspect + 0.5f);
            }

            viewport_ = new Viewport((width - viewWidth) / 2, (height - viewHeight) / 2, viewWidth, viewHeight);
            scaleMatrix_ = Matrix.CreateScale((float)viewWidth / virtualWidth_, (float)viewHeight / virtualHeight_, 1f);
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Clears the whole window black and sets the letterboxed viewport for the frame.
        /// </summary>
        public static void BeginDraw()
        {
            GraphicsDevice device = graphics_.GraphicsDevice;
            PresentationParameters pp = device.PresentationParameters;

            SetScreenSize(pp.BackBufferWidth, pp.BackBufferHeight);

            device.Viewport = new Viewport(0, 0, pp.BackBufferWidth, pp.BackBufferHeight);
            device.Clear(Color.Black);
            device.Viewport = viewport_;
        }

        /// <summary>
        /// Gets the matrix that scales the virtual screen onto the viewport, for SpriteBatch.Begin.
        /// </summary>
        public static Matrix GetTransformationMatrix()
        {
            return scaleMatrix_;
        }

        /// <summary>
        /// Turns a position in window pixels (e.g. the mouse) into virtual screen coordinates.
        /// </summary>
        /// <param name="screenPosition">The position in window pixels</param>
        /// <returns>The position on the virtual screen</returns>
        public static Vector2 Unproject(Vector2 screenPosition)
        {
            return new Vector2((screenPosition.X - viewport_.X) / scaleMatrix_.M11,
                               (screenPosition.Y - viewport_.Y) / scaleMatrix_.M22);
        }
        #endregion
    }
}
