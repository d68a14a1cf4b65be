/*
 * Provides spatial queries over lists of creatures as extension methods: counting a team, point
 * and rectangle hit tests, radius searches, nearest-creature lookup, and pushing creatures away
 * from a point. Every query is a linear scan in list order. The single-result methods return the
 * first match or null, and the list-returning ones return an empty list when nothing matches. Some
 * methods test the stored BoundingBox or HitBox directly, while others rebuild a box of the same
 * size centred on the creature's Position. The two kinds can therefore disagree when a box is not
 * centred on Position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TorteNor
{
    public static class CollisionDetection
    {
        /// <summary>
        /// Counts by exact team match. Passing Team.None counts only creatures whose team is None,
        /// unlike the radius searches, where None means any team.
        /// </summary>
        public static int CountTeamMembers(this List<CreatureBase> creatures, Team team)
        {
            int count = 0;
            foreach (var creature in creatures)
            {
                if (creature.Team == team)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Get first colliding creature.
        /// </summary>
        public static CreatureBase GetCollidingCreature(this List<CreatureBase> creatures, CreatureBase movingCreature, Vector2 targetPosition, bool checkFlying, bool checkRectangle)
        {
            // The target point is only used in point mode. In rectangle mode the moving creature's
            // current BoundingBox is tested instead. The moving creature itself and non-blocking
            // creatures are skipped, and flying creatures are skipped unless checkFlying is set.
            var position = new Point((int)targetPosition.X, (int)targetPosition.Y);
            foreach (var creature in creatures)
            {
                if ((creature != movingCreature) && (creature.IsBlocking))
                {
                    if (checkFlying || !creature.Attributes.Flying)
                    {
                        if (checkRectangle)
                        {
                            if (CheckRectangleIntersection(creature.BoundingBox, movingCreature.BoundingBox))
                                return creature;
                        }
                        else
                        {
                            if (creature.BoundingBox.Contains(position)) 
                                return creature;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get first creature at a given position.
        /// </summary>
        public static CreatureBase GetCreatureAtPosition(this List<CreatureBase> creatures, Vector2 position)
        {
            // Coordinates are truncated to int, so (10.9, 5.2) tests the point (10, 5).
            var touchPoint = new Point((int)position.X, (int) position.Y);
            foreach (var creature in creatures)
            {
                if (creature.BoundingBox.Contains(touchPoint))
                {
                    return creature;
                }
            }
            return null;
        }

        /// <summary>
        /// Get first creature at a given position.
        /// </summary>
        public static CreatureBase GetCreatureHitAtPosition(this List<CreatureBase> creatures, Vector2 position)
        {
            // Same scan as GetCreatureAtPosition, but against each creature's HitBox instead of
            // its BoundingBox.
            var touchPoint = new Point((int)position.X, (int)position.Y);
            foreach (var creature in creatures)
            {
                if (creature.HitBox.Contains(touchPoint))
                {
                    return creature;
                }
            }
            return null;
        }

        /// <summary>
        /// Get creatures in radius.
        /// </summary>
        public static void GetCreaturesInRadius(this List<CreatureBase> creatures, Vector2 position, int radius, out List<CreatureBase> result, out List<float> distances)
        {
            // Team.None turns off the team filter.
            GetCreaturesInRadius(creatures, position, radius, out result, out distances, Team.None);
        }

        /// <summary>
        /// Get creatures in radius.
        /// </summary>
        public static void GetCreaturesInRadius(this List<CreatureBase> creatures, Vector2 position, int radius, out List<CreatureBase> result, out List<float> distances, Team team)
        {
            GetCreaturesInRadius(creatures, position, radius, out result, out distances, team, false);
        }

        /// <summary>
        /// Get creatures in radius.
        /// </summary>
        public static void GetCreaturesInRadius(this List<CreatureBase> creatures, Vector2 position, int radius, out List<CreatureBase> result, out List<float> distances, Team team, bool nonFlying)
        {
            // Fills two parallel lists, so distances[i] belongs to result[i]. A creature counts
            // when its centre lies within the radius plus half its box width, using integer
            // division: radius 45 and width 40 accept centres closer than 65. Team.None accepts
            // every team, and nonFlying drops flying creatures.
            result = new List<CreatureBase>();
            distances = new List<float>();
            foreach (var creature in creatures)
            {
                var different = (team != Team.None) && (creature.Team != team);
                if (!different)
                {
                    if (!nonFlying || !creature.Attributes.Flying)
                    {
                        var distance = (position - creature.Position).Length();
                        if (distance < (radius + creature.BoundingBox.Width / 2))
                        {
                            result.Add(creature);
                            distances.Add(distance);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get creatures in radius.
        /// </summary>
        public static void GetCreaturesInRadius(this List<CreatureBase> creatures, Vector2 position, int radius, out List<CreatureBase> result, Team team)
        {
            // Same radius test, without the distance list or the flying filter.
            result = new List<CreatureBase>();
            foreach (var creature in creatures)
            {
                if ((team == Team.None) || (creature.Team == team))
                {
                    var distance = (position - creature.Position).Length();
                    if (distance < (radius + creature.BoundingBox.Width / 2))
                    {
                        result.Add(creature);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a creature whose center is inside the bounding box
        /// of another creature. Works quite good with heroes and zombones
        /// but is not really useful for large bosses.
        /// </summary>
        public static CreatureBase GetCreatureInBoundingBox(this List<CreatureBase> creatures, CreatureBase creature, bool checkCenter)
        {
            // Builds a box of the creature's size centred on its Position instead of using the
            // stored BoundingBox location. For example, Position (100, 100) with a 40x60 box gives
            // (80, 70, 40, 60).
            var boundingBox = new Rectangle((int)creature.Position.X - creature.BoundingBox.Width / 2,
                (int)creature.Position.Y - creature.BoundingBox.Height / 2, creature.BoundingBox.Width, creature.BoundingBox.Height);
            foreach (var c in creatures)
            {
                // With checkCenter only the other creature's centre point is tested. Otherwise
                // that creature also gets a centred box, and any overlap counts.
                if (checkCenter)
                {
                    // Both tests skip the creature itself.
                    if ((c != creature) && (boundingBox.Contains((int)c.Position.X, (int)c.Position.Y)))
                    {
                        return c;
                    }
                }
                else
                {
                    var targetBox = new Rectangle((int)c.Position.X - c.BoundingBox.Width / 2,
                        (int)c.Position.Y - c.BoundingBox.Height / 2, c.BoundingBox.Width, c.BoundingBox.Height);
                    if ((c != creature) && CheckRectangleIntersection(boundingBox, targetBox))
                        return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns all creatures that are inside a bounding box.
        /// Checks either the creatures center or the entire bounding rectangle
        /// for collision.
        /// </summary>
        public static List<CreatureBase> GetCreaturesInBoundingBox(this List<CreatureBase> creatures, Rectangle boundingBox, bool checkCenter)
        {
            // Unlike GetCreatureInBoundingBox, this returns every match and excludes no creature.
            var result = new List<CreatureBase>();
            foreach (var creature in creatures)
            {
                if (checkCenter)
                {
                    if (boundingBox.Contains((int)creature.Position.X, (int)creature.Position.Y))
                    {
                        result.Add(creature);
                    }
                }
                else
                {
                    var targetBox = new Rectangle((int)creature.Position.X - creature.BoundingBox.Width / 2,
                        (int)creature.Position.Y - creature.BoundingBox.Height / 2, creature.BoundingBox.Width, creature.BoundingBox.Height);
                    if (CheckRectangleIntersection(boundingBox, targetBox))
                        result.Add(creature);
                }
            }
            return result;
        }

        public static bool CheckRectangleIntersection(Rectangle r1, Rectangle r2)
        {
            // The comparisons are inclusive, so rectangles that only touch on an edge count as
            // intersecting. For example, (0, 0, 10, 10) and (10, 0, 10, 10) share x = 10 and
            // return true.
            return ((r1.Bottom >= r2.Top) &&
                (r1.Top <= r2.Bottom) &&
                (r1.Left <= r2.Right) &&
                (r1.Right >= r2.Left));
        }

        /// <summary>
        /// Get the creature nearest to a position.
        /// </summary>
        public static CreatureBase GetNearestCreature(this List<CreatureBase> creatures, Vector2 position, float maxDistance, out float distance)
        {
            // distance stays float.MaxValue when no creature is closer than maxDistance. When
            // distances are equal, the earlier creature in the list wins because the comparison is
            // strict.
            CreatureBase result = null;
            distance = float.MaxValue;
            foreach (CreatureBase creature in creatures)
            {
                float dist = (position - creature.Position).Length();
                if ((dist < maxDistance) && (dist < distance))
                {
                    result = creature;
                    distance = dist;
                }
            }
            return result;
        }

        /// <summary>
        /// Push all creatures nearby away from a position.
        /// </summary>
        public static void PushCreaturesAway(this List<CreatureBase> creatures, Vector2 center, int range, int pushDistance)
        {
            // Uses the radius search with no team filter, so every creature in range is
            // considered, of any team and flying or not.
            List<CreatureBase> affectedCreatures;
            List<float> distances;
            GetCreaturesInRadius(creatures, center, range, out affectedCreatures, out distances);
            foreach (CreatureBase creature in affectedCreatures)
            {
                // Stationary creatures are never moved.
                if (!creature.IsStationary)
                {
                    var pushDirection = creature.Position - center;
                    // A creature exactly at the centre has no direction to be pushed along and
                    // stays put. All others move pushDistance units straight away from the centre
                    // on each call.
                    if (pushDirection != Vector2.Zero)
                    {
                        pushDirection.Normalize();
                        creature.Position += pushDirection * pushDistance;
                    }
                }
            }
        }
    }
}
