using System;
using Microsoft.Xna.Framework;
using ScreenManagement;
using TorteNor;

namespace AlroZa.Creatures.Controller
{
    /// <summary>
    /// The rogue's decoy: stands where it was placed until its life time is over. Being on the
    /// heroes' team is what draws the creatures to it.
    /// </summary>
    class DecoyController : ICreatureController
    {
        #region ICreatureController Members

        public Creature ControllingCreature
        {
            get;
            set;
        }

        public ITargetSelector TargetSelector
        {
            get;
            set;
        }

        public dCreatureControllerFinished CallbackFunction
        {
            get;
            set;
        }

        public DecoyController(Creature creature)
        {
            ControllingCreature = creature;
            // The decoy never moves.
            ControllingCreature.TargetMovementVector = Vector2.Zero;
        }

        public void Initialize(GameTime gameTime)
        {
        }

        /// <summary>
        /// The decoy does nothing; its LifeTime ends it.
        /// </summary>
        public void Update(GameTime gameTime)
        {
        }

        public void HandleInput(InputState input)
        {
        }

        #endregion
    }
}
