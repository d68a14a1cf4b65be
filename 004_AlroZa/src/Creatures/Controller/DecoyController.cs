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
        #region Fields

        /// <summary>
        /// Milliseconds the decoy has stood. A standing creature skips the base update that
        /// counts LifeTime, so the decoy counts it here.
        /// </summary>
        private int timeStanding_;

        #endregion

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
        /// Ends the decoy once it has stood longer than its LifeTime (0 = no limit).
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (ControllingCreature.State == CreatureState.Dying || ControllingCreature.State == CreatureState.Dead)
            {
                return;
            }

            timeStanding_ += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (ControllingCreature.LifeTime != 0 && timeStanding_ > ControllingCreature.LifeTime)
            {
                ControllingCreature.Kill();
            }
        }

        public void HandleInput(InputState input)
        {
        }

        #endregion
    }
}
