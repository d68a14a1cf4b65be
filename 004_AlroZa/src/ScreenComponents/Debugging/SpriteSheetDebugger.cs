/*
 * Draws one test texture over the whole viewport through a sampler that repeats it horizontally
 * and clamps it vertically, so the addressing modes can be checked by eye. Load fetches that
 * texture and two sprite sheets from the parent's content manager, and Draw needs the texture
 * loaded first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using ScreenManagement;

namespace AlroZa.ScreenComponents.Debugging
{
    /// <summary>
    /// Displays a test texture drawn with a wrapping sampler, for debugging.
    /// </summary>
    class SpriteSheetDebugger : ScreenComponent
    {
        #region Variables
        SpriteSheet creatureSpriteSheet_;
        SpriteSheet projectileSpriteSheet_;
        Texture2D testTexture_;
        #endregion
        #region Content
        protected override void Load()
        {
            base.Load();

            creatureSpriteSheet_ = Parent.ContentManager.Load<SpriteSheet>(@"Graphics/Spritesheets/creatures");
            projectileSpriteSheet_ = Parent.ContentManager.Load<SpriteSheet>(@"Graphics/Spritesheets/projectiles");
            testTexture_ = Parent.ContentManager.Load<Texture2D>(@"Graphics/Spritesheets/test");
        }
        #endregion
        #region Graphics
        public override void Draw()
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;
            // A new sampler is built each frame and disposed only after End, because a deferred
            // batch sends its draws to the device at End.
            SamplerState sampler = new SamplerState();
            sampler.AddressU = TextureAddressMode.Wrap;
            sampler.AddressV = TextureAddressMode.Clamp;
            sampler.AddressW = TextureAddressMode.Mirror;
            sampler.Filter = TextureFilter.Linear;
            spriteBatch.Begin(SpriteSortMode.Deferred, null, sampler, null, null);
            GraphicsDevice device = Parent.ScreenManager.GraphicsDevice;
            // The source rectangle starts one viewport left of and above the texture origin and
            // spans three viewports, so at 1280x720 it is (-1280, -720, 3840, 2160) in texel
            // space; texels outside the texture show the wrap and clamp behaviour, scaled down by
            // three into the viewport bounds.
            spriteBatch.Draw(testTexture_, device.Viewport.Bounds, new Rectangle(-device.Viewport.Width, -device.Viewport.Height,
                device.Viewport.Width * 3, device.Viewport.Height * 3), Color.White);
            spriteBatch.End();
            sampler.Dispose();
        }
        #endregion
    }
}
