/*
 * Keeps a screen's active game objects together with the generators that feed them. Each Update
 * first runs every generator, then updates every object and drops any whose Active flag has turned
 * false. Draw renders all active objects from one sprite sheet fetched in Load. GetGameObject and
 * GetCollidingGameObject answer position and collision queries against the same list, and wave
 * events are passed on to every generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TorteNor;
using ScreenManagement;
using AlroZa.Generators;
using SpriteSheetRuntime;


namespace AlroZa.ScreenComponents
{
    class GenericGameObjectManager : ScreenComponent
    {
        private List<GameObject> activeGameObjects_ = new List<GameObject>();
        private List<IGameObjectGenerator> generators_ = new List<IGameObjectGenerator>();

        /// <summary>
        /// Load fetches the sheet only when this name is not null, and Draw reads the sheet for
        /// every object it draws.
        /// </summary>
        private string spriteSheetName_;
        private SpriteSheet spriteSheet_;


        /// <summary>
        /// Get all active GameObjects
        /// </summary>
        public List<GameObject> ActiveGameObjects
        {
            get { return activeGameObjects_; }
        }

        public GenericGameObjectManager(string spriteSheet)
        {
            spriteSheetName_ = spriteSheet;
        }

        /// <summary>
        /// Remove all objects and generators.
        /// </summary>
        public void Reset()
        {
            activeGameObjects_.Clear();
            generators_.Clear();
        }

        protected override void Load()
        {
            base.Load();
            if (spriteSheetName_ != null)
            {
                spriteSheet_ = Parent.ContentManager.Load<SpriteSheet>(spriteSheetName_);
            }
        }

        public void AddGenerator(IGameObjectGenerator generator)
        {
            // Manager is set before Initialize, so the generator can already reach this manager
            // while it initializes.
            generator.Manager = this;
            generator.Initialize();
            generators_.Add(generator);
        }

        public void RemoveGenerator(IGameObjectGenerator generator)
        {
            generators_.Remove(generator);
        }

        public override void Update(GameTime gameTime)
        {

            // Generators and objects are iterated over copies because their Update may add or
            // remove entries, and changing a List while foreach walks it throws
            // InvalidOperationException.
            List<IGameObjectGenerator> delayedGenerators =
                new List<IGameObjectGenerator>();

            foreach (IGameObjectGenerator g in generators_)
            {
                delayedGenerators.Add(g);
            }
            foreach (IGameObjectGenerator g in delayedGenerators)
            {
                g.Update(gameTime);
            }



            List<GameObject> delayedActiveGameObjects =
                new List<GameObject>();

            foreach (GameObject go in activeGameObjects_)
            {
                delayedActiveGameObjects.Add(go);
            }

            foreach (GameObject go in delayedActiveGameObjects)
            {
                go.Update(gameTime);

                // An object that went inactive during its own Update is removed in the same frame,
                // before Draw runs.
                if (!go.Active)
                {
                    RemoveObject(go);
                }
            }
        }


        public override void Draw()
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            foreach (GameObject obj in activeGameObjects_)
            {
                Rectangle sourceRectangle =
                    spriteSheet_.SourceRectangle(obj.Animation.GetCurrentFrameName());

                // The origin is the centre of the source rectangle, so Position marks the sprite's
                // centre. The white tint is scaled by the animation's Alpha.
                spriteBatch.Draw(spriteSheet_.Texture,
                    new Vector2(obj.Position.X, obj.Position.Y),
                        sourceRectangle, Color.White * obj.Animation.Alpha,
                        0f, new Vector2(sourceRectangle.Width / 2,
                        sourceRectangle.Height / 2),obj.Animation.DrawScale, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }

        public void AddObject(GameObject gameObject, Vector2 position)
        {
            if (gameObject != null)
            {
                // A null object is ignored. Otherwise the given position overwrites the object's
                // own position before the object joins the list.
                gameObject.Position = position;
                activeGameObjects_.Add(gameObject);
            }
        }


        /// <summary>
        /// Returns an active GameObject at a certain position
        /// </summary>
        public GameObject GetGameObject(Vector2 position, int range)
        {
            foreach (GameObject obj in activeGameObjects_)
            {
                // The zone is a square of side 2*range centred on the object. Contains includes
                // the left and top edges but not the right and bottom, so with range 5 and an
                // object at (100, 100), x values from 95 to 104 match. The first match in list
                // order wins.
                Rectangle zone = new Rectangle((int)obj.Position.X - range, (int)obj.Position.Y - range, 
                                                2 * range, 2 * range);
                if (zone.Contains(new Point((int)position.X, (int)position.Y)))
                {
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// if checkingObject collides with another blocking GameObject
        /// </summary>
        /// <returns>The colliding GameObject or null if no collision detected</returns>
        public GameObject GetCollidingGameObject(GameObject checkingObject, Vector2 targetPosition)
        {
            Point targetPoint = new Point((int)targetPosition.X, (int)targetPosition.Y);
            // The checking object's box is centred on the target position.
            Rectangle targetBox = new Rectangle(targetPoint.X - checkingObject.BoundingBox.Width / 2, targetPoint.Y - checkingObject.BoundingBox.Height / 2,
                checkingObject.BoundingBox.Width, checkingObject.BoundingBox.Height);
            // Only blocking objects other than the checker count, and the first one in list order
            // is returned. For example, a 20x10 box aimed at (100, 50) is tested as the rectangle
            // at (90, 45) with size 20x10.
            foreach (GameObject go in activeGameObjects_)
            {
                if (go.IsBlocking && (go != checkingObject) && 
                    CheckRectangleIntersection(go.BoundingBox, targetBox))
                {
                    return go;
                }
            }
            return null;
        }

        bool CheckRectangleIntersection(
               Rectangle r1,
               Rectangle r2
           )
        {
            // The strict < and > mean rectangles that only touch along an edge count as
            // intersecting: r1.Bottom of 10 against r2.Top of 10 returns true.
            if (r1.Bottom < r2.Top || r1.Top > r2.Bottom ||
                r1.Left > r2.Right || r1.Right < r2.Left)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void RemoveObject(GameObject gameObject)
        {
            activeGameObjects_.Remove(gameObject);
        }

        /// <summary>
        /// Tell the Generators the information
        /// </summary>
        public void WaveStarted(int waveNumber)
        {
            foreach (IGameObjectGenerator g in generators_)
            {
                g.WaveStarted(waveNumber);
            }
        }

        /// <summary>
        /// Tell the Generators the information
        /// </summary>
        public void WaveFinishedSpawning(int waveNumber)
        {
            foreach (IGameObjectGenerator g in generators_)
            {
                g.WaveFinishedSpawning(waveNumber);
            }
        }
    }   
}
