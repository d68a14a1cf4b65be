/*
 * Contract for objects that steer a creature, holding the creature, a target selector and a
 * completion callback, with Initialize and Update taking game time and HandleInput taking input.
 */
using ScreenManagement;

namespace AlroZa.Creatures.Controller
{
    delegate void dCreatureControllerFinished();

    interface ICreatureController
    {
        /// <summary>
        /// Wrapped creature that is controlled by controller
        /// </summary>
        Creature ControllingCreature { get; set;}

        ITargetSelector TargetSelector { get; set;}

        void Initialize(Microsoft.Xna.Framework.GameTime gameTime);

        void HandleInput(InputState input);
        void Update(Microsoft.Xna.Framework.GameTime gameTime);

        dCreatureControllerFinished CallbackFunction { get; set; }
    }
}
