/*
 * Forces the in-game textures, sprite sheets and shader effects through the content manager before
 * play, so the first frames that use them need not wait on loading. LoadIngameAssets discards each
 * returned asset because it relies on the XNA ContentManager cache, which hands back the already
 * loaded instance when the same name is requested again through that manager.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using MiroDor;

namespace AlroZa
{
    public static class AssetPreloader
    {
        private static readonly string[] preloadAssets =
        {
            "Graphics/gradient"
        };

        public static void Load(ContentManager content)
        {
        }

        /// <summary>
        /// Must receive the same ContentManager the game screens later load from, since another
        /// manager keeps its own cache and would load everything again. The names must match the
        /// later requests exactly, because the cache is keyed by asset name relative to the
        /// manager's root directory.
        /// </summary>
        public static void LoadIngameAssets(ContentManager content)
        {
            content.Load<Texture2D>("Graphics/Screens/gamepadMapping");
            content.Load<Texture2D>("Graphics/Spritesheets/boundingBox");
            content.Load<Texture2D>("Graphics/Spritesheets/damageSphere");
            content.Load<SpriteSheet>("Graphics/Spritesheets/playerCircles");
            content.Load<SpriteSheet>("Graphics/Spritesheets/creatures");
            content.Load<SpriteSheet>("Graphics/Spritesheets/creaturesXL");
            content.Load<SpriteSheet>("Graphics/Spritesheets/sp_giant_ogre");
            content.Load<SpriteSheet>("Graphics/Spritesheets/sp_undead_overlord");
            content.Load<SpriteSheet>("Graphics/Spritesheets/gameObjects");
            content.Load<SpriteSheet>("Graphics/Spritesheets/projectiles");
            content.Load<Texture2D>("Graphics/Screens/portraits");
            content.Load<Texture2D>("Graphics/Screens/healthBar");
            content.Load<Texture2D>("Graphics/Screens/manaBar");
            content.Load<Texture2D>("Graphics/Spritesheets/lightmask_transparent");
            content.Load<Texture2D>("Graphics/Spritesheets/lightStencil");
            content.Load<Texture2D>("Graphics/Spritesheets/ground-deco");
            content.Load<Texture2D>("Graphics/Spritesheets/ground");
            content.Load<Texture2D>("Graphics/Spritesheets/overgrow");
            content.Load<Texture2D>("Graphics/Spritesheets/groundpatches");
            content.Load<SpriteSheet>("Graphics/Spritesheets/deco/layer0");
            content.Load<SpriteSheet>("Graphics/Spritesheets/deco/layer1");
            content.Load<SpriteSheet>("Graphics/Spritesheets/deco/layer2");
            content.Load<Effect>("Shader/SpriteFlash");
            content.Load<Effect>("Shader/combinedShader");
        }
    }
}
