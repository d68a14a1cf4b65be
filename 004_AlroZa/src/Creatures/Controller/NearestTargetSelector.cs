/*
 * Picks a target for a creature from a shared list: an opposing, living, non-dying creature,
 * preferring one that is luring and otherwise the closest.
 */
using System.Collections.Generic;
using TorteNor;
using AlroZa.Creatures;
using MiroDor;

namespace AlroZa.Creatures.Controller
{
    class NearestTargetSelector : ITargetSelector
    {
        List<CreatureBase> targets_;
        public List<CreatureBase> Targets { get { return targets_; } set { targets_ = value; } }
        
        public NearestTargetSelector()
        {
        }

        public NearestTargetSelector(List<CreatureBase> potentialTargets)
        {
            targets_ = potentialTargets;
        }

        /// <summary>
        /// Returns null when no list is set, when it is empty, or when no entry qualifies.
        /// </summary>
        public CreatureBase SelectTarget(Creature creature)
        {
            if(targets_ == null)
                return null;

            float   smallestDistance = float.MaxValue;
            CreatureBase    nearestTarget = null;
            foreach(CreatureBase target in targets_)
            {
                if(target.Team != creature.Team && target.Attributes.Life > 0 && target.State != CreatureState.Dying)
                {
                    // A luring target wins at once, even if it is farther away than one already
                    // found; the first luring entry in list order is taken.
                    if(target.Attributes.Luring)
                    {
                        nearestTarget = target;
                        break;
                    }

                    float   currentDistance = (target.Position - creature.Position).Length();
                    if(currentDistance < smallestDistance)
                    {
                        smallestDistance = currentDistance;
                        nearestTarget    = target;
                    }
                }
            }
            return nearestTarget;
        }
    }
}
