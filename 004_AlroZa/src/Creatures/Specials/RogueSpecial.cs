using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiroDor;
using MiroDor.Graphics;


using TorteNor;

using AlroZa;

namespace AlroZa.Creatures.Specials
{
    /// <summary>
    /// Specifies Special for the Rogue.
    /// The Rogue places a mine in front of him that replaces the previous one.
    /// </summary>
    class RogueSpecial : Special
    {
        /// <summary>
        /// Places the Rogue's mine in the given direction.
        /// </summary>
        public override void Trigger(Vector2 position, Vector2 orientation)
        {
            // Spawns 100 units along orientation, e.g. position (200,300) with orientation (1,0)
            // gives (300,300).
            Creature cr= Playfield.CreatureManager.CreateCreature(1011, Team.Heroes, 1, 1f, 1, position + (100f * orientation));

            if (cr != null)
            {
                // The old mine is killed only after a new one was created, so a failed spawn keeps
                // the previous mine. Each caster keeps at most one.
                if (caster_.Minion != null)
                    caster_.Minion.Kill();

                cr.LifeTime = Constants.DecoyLifeTime;
                cr.Master = caster_;
                cr.ChangeOrientation(orientation);
                caster_.Minion = cr;
            }
        }
    }
}
