/*
 * Static fields shared across screens and components: the current game time, settings, visible
 * area, viewport center and zoom, a sound vector, one shared floating-text drawer, and the
 * asset-loaded and trial flags.
 */
using Microsoft.Xna.Framework;
using AlroZa.ScreenComponents;
using AlroZa.Misc;

namespace AlroZa
{
    static class GameState
    {
        public static GameTime GameTime;
        public static GameSettings GameSettings;
        public static Rectangle DrawnArea = new Rectangle();
        public static Vector3 SoundDifferenceVector;
        public static TextDrawer TextDrawer = new TextDrawer();
        public static Vector2 ViewportCenter;
        public static float ViewportZoomFactor;
        public static bool AssetsLoaded; // did the preloader finish loading the assets?
        public static bool IsTrialMode;
    }
}
