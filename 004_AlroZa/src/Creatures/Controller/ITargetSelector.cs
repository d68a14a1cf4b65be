/*
 * Chooses one target for a creature from a settable candidate list.
 */
using System.Collections.Generic;

namespace AlroZa.Creatures.Controller
{
    interface ITargetSelector
    {
        List<TorteNor.CreatureBase> Targets { get; set; }

        TorteNor.CreatureBase SelectTarget(Creature creature);
    }
}
