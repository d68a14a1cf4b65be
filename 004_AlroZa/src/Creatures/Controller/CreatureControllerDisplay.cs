/*
 * Satisfies ICreatureController with empty Initialize, Update and HandleInput, so a creature given
 * this controller gets no steering, orientation or target changes from it; its three properties
 * only store what callers assign, and the constructor sets none of them.
 */
using AlroZa.Creatures;
using Microsoft.Xna.Framework;
using TorteNor;
using ScreenManagement;


namespace AlroZa.Creatures.Controller
{
    class CreatureControllerDisplay:ICreatureController
    {
         #region Constructor

        public CreatureControllerDisplay()
        {
        }

        #endregion

        #region ICreatureController Slot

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

        public void Initialize(GameTime gameTime)
        {
            

        }

        public void Update(GameTime gameTime)
        {
           

        }

        public void HandleInput(InputState input)
        {
            

        }

        #endregion
    }
}
