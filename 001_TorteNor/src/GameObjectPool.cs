using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TorteNor
{
    /// <summary>
    /// Provides a game object pool class that deals with class instances represents
    /// game objects instances.
    /// </summary>
    /// <typeparam name="T">A class deriving from GameObject.</typeparam>
    public class GameObjectPool<T> where T : GameObject, new()
    {
        /// <summary>
        /// Provides a first-in-first-out collection of game objects
        /// which are currently free and can be used.
        /// </summary>
        private Queue<T> freeObjects_;

        /// <summary>
        /// Contains a list of all game objects.
        /// </summary>
        private List<T> objects_ = new List<T>();

        /// <summary>
        /// The index where the next frame's round of budgeted updates starts.
        /// </summary>
        private int updateIndex_;

        private int updates_;

        private int maximalGameObjects_;

        #region Properties

        /// <summary>
        /// Gets the game projectile list.
        /// </summary>
        public List<T> Objects
        {
            get { return objects_; }
        }

        public int RemainingObjects
        {
            get { return freeObjects_.Count(); }        
        }

        /// <summary>
        /// Caps how many active objects take the budgeted update path per frame. The one-argument
        /// constructor sets it to the pool size.
        /// </summary>
        public int MaxUpdates
        {
            get;
            set;
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Creates a new 'GameObjectPool' instance.
        /// </summary>
        /// <param name="maximalGameObjects">
        /// The number of maximal game objects that can be created and must be instantiated.
        /// </param>
        public GameObjectPool(int maximalGameObjects)
            : this(maximalGameObjects, maximalGameObjects)
        {
        }


        public GameObjectPool(int maximalGameObjects, int maximalUpdates)
        {
            maximalGameObjects_ = maximalGameObjects;
            MaxUpdates = maximalUpdates;

            objects_ = new List<T>(maximalGameObjects_);
            freeObjects_ = new Queue<T>(maximalGameObjects_);

            // Create all game projectile instances and store a reference in the game object list.
            // Since all game objects are not active, we add each instance to our free objects queue.
            for (int i = 0; i < maximalGameObjects_; i++)
            {
                objects_.Add(new T());
                // Every instance is created up front and the pool never grows. All of them start
                // out in the free queue.
                freeObjects_.Enqueue(objects_[i]);
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Returns a free game object instance.
        /// </summary>
        /// <returns>
        /// A free game object instance.
        /// </returns>
        public T GetFreeObject()
        {
            // Ensure that the game object pool contains free objects.
            if (freeObjects_.Count == 0)
            {
                // An exhausted pool returns null, so callers must check the result.
                return null;
            }

            // Retrieve a free object
            T gameObject = freeObjects_.Dequeue();

            // Make it active.
            gameObject.Active = true;

            // Set the default life time.
            gameObject.LifeTime = 0;

            // Set the default time alive.
            gameObject.TimeAlive = 0;

            // LifeTime is reset to 0, meaning unlimited. Callers set the real life time after
            // taking the object.
            return gameObject;
        }

        /// <summary>
        /// The queue is rebuilt from scratch, so no object appears in it twice, whatever its
        /// previous contents were.
        /// </summary>
        public void FreeAll()
        {
            freeObjects_.Clear();
            for (int i = 0; i < maximalGameObjects_; i++)
            {
                objects_[i].Active = false;
                freeObjects_.Enqueue(objects_[i]);
            }
        }

        /// <summary>
        /// Updates all game objects.
        /// </summary>
        /// <param name="gameTime">A snapshot of the timing values for the current update cycle.</param>
        public void Update(GameTime gameTime)
        {
            updates_ = 0;
            // The first loop runs from updateIndex_ to the end and the second wraps around to the
            // start. Every slot is visited once per frame.
            var maxIndex = updateIndex_;

            for(int i = updateIndex_; i < maximalGameObjects_; i++)
            {
                DoUpdate(gameTime, i);                
            }

            for (int i = 0; i < maxIndex; i++)
            {
                DoUpdate(gameTime, i);
            }
        }

        private void DoUpdate(GameTime gameTime, int i)
        {
            if (updates_ < MaxUpdates)
            {
                var obj = objects_[i];
                if (obj.Active)
                {
                    updates_++;
                    UpdateObject(gameTime, i);
                }
                if (updates_ == MaxUpdates)
                {
                    updateIndex_ = i + 1;
                    return;
                }
            }
            else
            {
                // Once the budget is used up, the remaining active objects go through
                // LightUpdateObject instead.
                var obj = objects_[i];
                if (obj.Active)
                {
                    LightUpdateObject(gameTime, i);
                }    
            }
        }

        private void LightUpdateObject(GameTime gameTime, int index)
        {
            objects_[index].Update(gameTime);
            if (!objects_[index].Active)
            {
                // Apart from FreeAll, this is the only way back into the free queue. An object has
                // to turn inactive during its own Update to be reused.
                freeObjects_.Enqueue(objects_[index]);
            }  
        }

        private void UpdateObject(GameTime gameTime, int index)
        {
            objects_[index].Update(gameTime);
            if (!objects_[index].Active)
            {
                freeObjects_.Enqueue(objects_[index]);
            }            
        }
        #endregion
    }
}
