/*
 * Holds the shared arena state as static members: the 2000 by 1440 field size and its margins, the
 * creature, projectile, power-up and game-object managers, and their object pools. Initialize
 * creates the managers on its first call and resets them on every later call, so it must run
 * before PlacePlayers or the wave notifications touch them. PlacePlayers puts heroes around the
 * center. The other methods test, clamp or pick positions in field coordinates, where X runs from
 * 0 to Width and Y from 0 to Height.
 */
using System;
using System.Collections.Generic;
using AlroZa.Creatures;
using AlroZa.ScreenComponents;
using MiroDor;
using Microsoft.Xna.Framework;
using TorteNor;
using AlroZa.Generators;
using ScreenManagement;

namespace AlroZa
{
    static class Playfield
    {
        
        /// <summary>
        /// Width and Height must stay declared above Boundary, because static initializers run in
        /// declaration order. Boundary is built once from these values and does not follow later
        /// changes to them.
        /// </summary>
        public static int Width = 2000;
        public static int Height = 1440;
        /// <summary>
        /// View the playfield as a circle. How long is its circumference?
        /// </summary>
        public static int Circumference;
        public static int CenterMargin = 250;
        /// <summary>
        /// Area that can be occupied by monsters and players.
        /// </summary>
        public static Rectangle Boundary = new Rectangle(0, 0, Width, Height);
        /// <summary>
        /// Area that can be occupied by players.
        /// </summary>
        public static int PlayerMargin = 64;
        /// <summary>
        /// Specifies the number of blocks that form the outer border to a chain of electric sparks.
        /// </summary>
        public static int BorderBlockCount = 100;

        /// <summary>
        /// Ground tile width, using its size.
        /// Must be a divisor of Width.
        /// </summary>
        public static int TileWidth
        {
            // Integer division, so any remainder of Width over GroundTileSize is dropped.
            get { return Width / Constants.GroundTileSize; }
        }

        /// <summary>
        /// Ground tile height, using its size.
        /// Must be a divisor of Height.
        /// </summary>
        public static int TileHeight
        {
            get { return Height / Constants.GroundTileSize; }
        }

        /// <summary>
        /// Width of each ground block that forms the outer circle border.
        /// </summary>
        public static float BorderBlockSize;

        /// <summary>
        /// Takes care of all the creatures.
        /// </summary>
        public static CreatureManager CreatureManager;
        /// <summary>
        /// Null until Initialize runs. WaveStarted and WaveFinishedSpawning dereference both
        /// generic managers.
        /// </summary>
        public static GenericGameObjectManager PowerUpManager;
        public static GenericGameObjectManager GameObjectManager;
        public static GameObjectManager<Projectile> ProjectileManager;
        public static ParticleGeneratorCollection ParticleGeneratorCollection;

        /// <summary>
        /// Memory pool for the creatures.
        /// </summary>
        public static GameObjectPool<Creature> CreaturePool = new GameObjectPool<Creature>(50);

        /// <summary>
        /// Memory pool for projectiles.
        /// </summary>
        public static GameObjectPool<Projectile> ProjectilePool = new GameObjectPool<Projectile>(500, 250);

        public static TextDrawer TextDrawer = new TextDrawer();

        /// <summary>
        /// Get the playfield's center.
        /// </summary>
        public static Vector2 Center
        {
            // Integer halves of Width and Height, giving (1000, 720) for the default size.
            get { return new Vector2(Width / 2, Height / 2); }
        }
        
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Initialize()
        {
            // With the default size this is 2*2000 + 2*1440 = 6880, the rectangle's perimeter.
            Circumference = 2 * Width + 2 * Height;
            // The division is between ints, so 6880 / 100 gives 68 before it is stored as a float,
            // and the fraction is lost.
            BorderBlockSize = Circumference / BorderBlockCount;
            // Each manager is built only on the first call and reused afterwards. Resetting it
            // lets a new game start empty while keeping the same pools.
            if (CreatureManager == null) CreatureManager = new CreatureManager(CreaturePool);
            CreatureManager.Reset();
            if (ProjectileManager == null) ProjectileManager = new GameObjectManager<Projectile>(ProjectilePool, @"Graphics/Spritesheets/projectiles");
            ProjectileManager.Reset();
            if (PowerUpManager == null) PowerUpManager = new GenericGameObjectManager(@"Graphics/Spritesheets/gameObjects");
            PowerUpManager.Reset();
            if (GameObjectManager == null) GameObjectManager = new GenericGameObjectManager(@"Graphics/Spritesheets/gameObjects");
            GameObjectManager.Reset();
            // Cleared so a previous game's generator collection is not carried over; it has to be
            // assigned again before use.
            ParticleGeneratorCollection = null;
        }

        public static void PlacePlayers(Player[] players)
        {
            // Clearing the magnetic targets first keeps repeated placements from registering the
            // same hero twice.
            MagneticPowerUp.RemoveAllTargetCreatures();
            for (int i = 0; i < players.Length; i++)
            {
                // Empty slots are skipped, so a hero's position depends on its slot index, not on
                // how many players there are.
                if (players[i] != null)
                {
                    Hero hero = players[i].ControllingHero;
                    hero.Heal();
                    // Slot parity picks the side: slots 0 and 2 get -1 (left), and slots 1 and 3
                    // get +1 (right).
                    int orientationX = (int)Math.Pow(-1, i + 1);
                    // Slots 0 and 1 get -1 (up), and slots 2 and 3 get +1 (down). With the default
                    // size, slot 0 lands at (900, 620) and slot 3 at (1100, 820).
                    int orientationY = (i / 2) * 2 - 1;
                    int offsetX = (Width / 2) + orientationX * 100;
                    int offsetY = (Height / 2) + orientationY * 100;
                    hero.Position = new Vector2(offsetX, offsetY);
                    CreatureManager.AddHero(hero);
                    MagneticPowerUp.AddTargetCreature(hero);
                }
            }
        }


        /// <summary>
        /// Lower edges are inclusive and upper edges exclusive. inPlayerZone keeps PlayerMargin from
        /// every edge, so X 64 is inside but X 1936 is not; onPlayfield spans the whole field.
        /// </summary>
        public static void CheckPosition(Vector2 position, out bool inPlayerZone, out bool onPlayfield)
        {
            // The two flags are computed independently, so a position can be on the playfield
            // without being in the player zone.
            inPlayerZone = false;
            onPlayfield = false;
            if ((position.X >= PlayerMargin) && (position.X < Width - PlayerMargin) && (position.Y >= PlayerMargin) && (position.Y < Height - PlayerMargin))
            {
                inPlayerZone = true;
            }
            if ((position.X >= 0) && (position.X < Width) && ((position.Y >= 0) && (position.Y < Height)))
            {
                onPlayfield = true;
            }
        }

        public static void FixPosition(ref Vector2 position, int margin)
        {
            // The clamp is inclusive. With margin 64, an X of 1990 becomes 1936, which
            // CheckPosition counts as outside the player zone because its upper edge is exclusive.
            if (position.X < margin) position.X = margin;
            if (position.X > (Width - margin)) position.X = Width - margin;
            if (position.Y < margin) position.Y = margin;
            if (position.Y > (Height - margin)) position.Y = Height - margin;
        }

        public static List<Vector2> GetPositionsAroundCenter(Vector2 center, int amount, int radius)
        {
            // A single position is the center itself, not a point on the circle.
            if (amount == 1)
            {
                return new List<Vector2> { center };
            }
            List<Vector2> result = new List<Vector2>();
            // For an amount of 0 or less the loop does not run, and an empty list is returned.
            double anglePart = MathHelper.TwoPi / amount;
            for (int i = 0; i < amount; i++)
            {
                // Sine feeds X and cosine feeds Y, so the first point is below the center in
                // screen coordinates. For amount 4 and radius 100 around (1000, 720), the points
                // come out as (1000, 820), (1100, 720), (1000, 620) and (900, 720), up to
                // floating-point rounding.
                float angleX = (float)Math.Sin(anglePart * i);
                float angleY = (float)Math.Cos(anglePart * i);
                Vector2 vector = new Vector2(angleX, angleY);
                result.Add(center + radius * vector);
            }
            return result;
        }

        public static Vector2 GetRandomPosition(int marginX, int marginY)
        {
            // Margins larger than half the field leave no room, so Vector2.Zero is returned
            // instead of a position.
            if (marginX * 2 > Width || marginY * 2 > Height) return Vector2.Zero;
            // The random float is scaled across the span left between the margins. With
            // CenterMargin 250, X ranges from 250 up toward 1750.
            float posX = marginX + BpRandom.GetRandomFloat() * (Width - 2 * marginX);
            float posY = marginY + BpRandom.GetRandomFloat() * (Height - 2 * marginY);
            return new Vector2(posX, posY);
        }

        public static Vector2 GetRandomBorderPosition()
        {
            float posX = 0;
            float posY = 0;
            // Each value picks one edge: 0 is the top, 1 the left, 2 the bottom and 3 the right.
            int dim = BpRandom.GetRandomInteger(0, 3);
            switch (dim)
            {
                case 0:
                    posX = BpRandom.GetRandomInteger(0, Width);
                    posY = 0;
                    break;
                case 1:
                    posX = 0;
                    posY = BpRandom.GetRandomInteger(0, Height);
                    break;
                case 2:
                    posX = BpRandom.GetRandomInteger(0, Width);
                    // Bottom and right points sit exactly at Height or Width, which CheckPosition
                    // treats as off the playfield because its upper edges are exclusive.
                    posY = Height;
                    break;
                case 3:
                    posX = Width;
                    posY = BpRandom.GetRandomInteger(0, Height);
                    break;
            }
            return new Vector2(posX, posY);
        }

        public static Vector2 GetRandomFramePosition(int margin, int frameWidth)
        {
            // Defaults to the inner top-left corner in case dim matches none of the four cases.
            float posX = margin;
            float posY = margin;
            // Each case picks a band frameWidth thick just inside the margin on one side: 0 top, 1
            // left, 2 bottom, 3 right. With (200, 200), the top band spans Y 200 to 400.
            int dim = BpRandom.GetRandomInteger(0, 3);
            switch (dim)
            {
                case 0:
                    posX = BpRandom.GetRandomInteger(margin, Width - margin);
                    posY = BpRandom.GetRandomInteger(margin, margin + frameWidth);
                    break;
                case 1:
                    posX = BpRandom.GetRandomInteger(margin, margin + frameWidth);
                    posY = BpRandom.GetRandomInteger(margin, Height - margin);
                    break;
                case 2:
                    posX = BpRandom.GetRandomInteger(margin, Width - margin);
                    posY = BpRandom.GetRandomInteger(Height - margin - frameWidth, Height - margin);
                    break;
                case 3:
                    posX = BpRandom.GetRandomInteger(Width - margin - frameWidth, Width - margin);
                    posY = BpRandom.GetRandomInteger(margin, Height - margin);
                    break;
            }
            return new Vector2(posX, posY);
        }

        public static Vector2 GetRandomPosition(PlayfieldLocation location)
        {
            int posX = 0;
            int posY = 0;

            // The first three cases return finished positions. The single-edge cases fall through
            // to the shared return, and any other location yields (0, 0).
            switch (location)
            {
                case PlayfieldLocation.AnyBorder:
                    return GetRandomBorderPosition();
                case PlayfieldLocation.Center:
                    // With CenterMargin 250, the area is X 250 to 1750 and Y 250 to 1190.
                    return GetRandomPosition(CenterMargin, CenterMargin);
                case PlayfieldLocation.Frame:
                    return GetRandomFramePosition(200, 200);
                case PlayfieldLocation.BorderTop:
                    posX = BpRandom.GetRandomInteger(0, Width);
                    posY = 0;
                    break;
                case PlayfieldLocation.BorderBottom:
                    posX = BpRandom.GetRandomInteger(0, Width);
                    posY = Height;
                    break;
                case PlayfieldLocation.BorderLeft:
                    posX = 0;
                    posY = BpRandom.GetRandomInteger(0, Height);
                    break;
                case PlayfieldLocation.BorderRight:
                    posX = Width;
                    posY = BpRandom.GetRandomInteger(0, Height);
                    break;
            }
            return new Vector2(posX, posY);
        }

        /// <summary>
        /// Notify managers when a wave is started.
        /// </summary>
        /// <param name="waveNumber">Wave number.</param>
        public static void WaveStarted(int waveNumber)
        {
            GameObjectManager.WaveStarted(waveNumber);
            PowerUpManager.WaveStarted(waveNumber);
            // Each active hero's score counter advances to the next wave after both managers have
            // been notified.
            foreach (Hero hero in PlayerState.ActiveHeroes)
            {
                hero.ScoreCounter.NextWave();
            }
        }

        /// <summary>
        /// Notify managers that a wave is finished.
        /// </summary>
        /// <param name="waveNumber">Wave number.</param>
        public static void WaveFinishedSpawning(int waveNumber)
        {
            // Requires Initialize to have run, since both managers stay null until then.
            GameObjectManager.WaveFinishedSpawning(waveNumber);
            PowerUpManager.WaveFinishedSpawning(waveNumber);
        }
    }
}
