using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
using SpriteSheetRuntime;
using System;

namespace TorteNor
{
    /// <summary>
    /// Provides a game object pool class that deals with game object class instances.
    /// </summary>
    /// <typeparam name="T">A class deriving from GameObject.</typeparam>
    public class GameObjectManager<T>
                    : ScreenComponent
                    where T : GameObject, new()
    {
        /// <summary>
        /// Holds the sprite sheet image and its metadata.
        /// </summary>
        private SpriteSheet spriteSheet_;

        /// <summary>
        /// Holds the name of the sprite sheet.
        /// </summary>
        private string spriteSheetName_;

        /// <summary>
        /// Provides the game's service container
        /// </summary>
        public static GameServiceContainer GameServices;

        /// <summary>
        /// Holds a reference to the pool of game objects.
        /// </summary>
        private GameObjectPool<T> gameObjectPool_;

        #region Initialization

        /// <summary>
        /// Creates a new 'GameObjectManager' instance.
        /// </summary>
        public GameObjectManager()
        {

        }

        /// <summary>
        /// Creates a new 'GameObjectManager' instance.
        /// </summary>
        /// <param name="gameObjectPool">
        /// The 'GameObjectPool' instance for
        /// which the manager is to be instantiated.
        /// </param>
        /// <param name="spriteSheetName">
        /// The name of the sprite sheet.
        /// </param>
        public GameObjectManager(GameObjectPool<T> gameObjectPool, string spriteSheetName)
        {
            gameObjectPool_ = gameObjectPool;
            spriteSheetName_ = spriteSheetName;
        }


        public void Reset()
        {
            gameObjectPool_.FreeAll();
        }

        /// <summary>
        /// Loads the required resources.
        /// </summary>
        protected override void Load()
        {
            // GameServices must hold a ContentManager before Load runs.
            var cM = GameServices.GetService(typeof (ContentManager)) as ContentManager;
            spriteSheet_ = cM.Load<SpriteSheet>(spriteSheetName_);
        }

        #endregion

        /// <summary>
        /// Returns the first active object in pool order whose square of side 2 * range contains
        /// the position. It is not necessarily the nearest one.
        /// </summary>
        public GameObject GetGameObjectInRange(Vector2 position, int range)
        {
            foreach (T gameObject in gameObjectPool_.Objects)
            {
                var obj = (GameObject)gameObject;
                if (obj.Active)
                {
                    // Rectangle.Contains excludes the right and bottom edges. Example: an object
                    // at (100, 100) with range 10 covers X 90 to 109.
                    var rect = new Rectangle((int) obj.Position.X - range, (int) obj.Position.Y - range, 2 * range, 2 * range);
                    if (rect.Contains(new Point((int)position.X, (int)position.Y)))
                    {
                        return obj;
                    }    
                }

            }
            return null;
        }

        /// <summary>
        /// The other objects' boxes are rebuilt from their current positions and the checking box
        /// around targetPosition, so the result holds even if the stored box coordinates have not
        /// been refreshed yet.
        /// </summary>
        public GameObject GetCollidingGameObject(GameObject checkingObject, Vector2 targetPosition)
        {
            var targetPoint = new Point((int) targetPosition.X, (int) targetPosition.Y);
            Rectangle objectBox = new Rectangle();

            Rectangle checkingBox = new Rectangle();

            foreach (T gobj in gameObjectPool_.Objects)
            {                
                GameObject obj = (GameObject)gobj;
                if (obj.Active 
                    && obj.IsBlocking 
                    && obj != checkingObject)
                {
                    objectBox.X = (int)obj.Position.X - obj.BoundingBox.Width / 2;
                    objectBox.Y = (int)obj.Position.Y - obj.BoundingBox.Height / 2;
                    objectBox.Width = obj.BoundingBox.Width;
                    objectBox.Height = obj.BoundingBox.Height;
                    
                    checkingBox.X = targetPoint.X - checkingObject.BoundingBox.Width / 2;
                    checkingBox.Y = targetPoint.Y - checkingObject.BoundingBox.Height / 2;
                    checkingBox.Width = checkingObject.BoundingBox.Width;
                    checkingBox.Height = checkingObject.BoundingBox.Height;

                    if(CheckRectangleIntersection(objectBox, checkingBox))
                    {
                        return obj;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The test is inclusive. Boxes that only touch along an edge count as colliding, unlike
        /// Rectangle.Intersects.
        /// </summary>
        private bool CheckRectangleIntersection(Rectangle r1, Rectangle r2)
        {
            return (r1.Bottom >= r2.Top) && (r1.Top <= r2.Bottom) && (r1.Left <= r2.Right) && (r1.Right >= r2.Left);
        }

        /// <summary>
        /// Draws the game objects.
        /// </summary>
        public override void Draw()
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            foreach (T gameObject in gameObjectPool_.Objects)
            {
                // An animation with Id 0 is never drawn.
                if (gameObject.Active && gameObject.Animation != null && gameObject.Animation.Id != 0)
                {
                    //Draw animations        
                    var animation = gameObject.Animation;
                    // An orientation of (0, -1) gives rotation 0 and (1, 0) gives a quarter turn.
                    // The default UnitY draws the sprite turned half a turn.
                    float rotation = (float)Math.Atan2(gameObject.Orientation.X, -gameObject.Orientation.Y);

                    var sourceRect = spriteSheet_.SourceRectangle(animation.GetCurrentFrameName());
                    // The origin is the sprite center, so the sprite is centered on the position
                    // rather than hanging from its corner.
                    var destRect = new Rectangle((int) gameObject.Position.X, (int) gameObject.Position.Y, sourceRect.Width, sourceRect.Height);

                    spriteBatch.Draw(
                        spriteSheet_.Texture,
                        destRect, 
                        sourceRect,
                        Color.White,
                        rotation,
                        new Vector2(sourceRect.Width/2, sourceRect.Height/2),
                        SpriteEffects.None,
                        1f);

                }
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Updates the game objects
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            gameObjectPool_.Update(gameTime);
        }
    }
}
