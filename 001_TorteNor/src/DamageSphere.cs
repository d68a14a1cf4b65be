using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;


namespace TorteNor
{
    /// <summary>
    /// A sphere that is dealing the same amount of damage to all affected creatures.
    /// </summary>
    public class DamageSphere : GameObject
    {
        public DamageSphere()
        {

        }

        public DamageSphere(DamageSphere toCopy)
        {
            // Effects is assigned by reference, so the copy shares the template's list.
            Aimed = toCopy.Aimed;
            AnimationId = toCopy.AnimationId;
            Id = toCopy.Id;
            Damage = toCopy.Damage;
            DamageAttenuation = toCopy.DamageAttenuation;
            Effects = toCopy.Effects;
            Radius = toCopy.Radius;
            Source = toCopy.Source;
        }

        #region Fields
        public bool Aimed { get; set; }
        public short AnimationId { get; set; }
        public short Id { get; set; }
        public short Damage { get; set; }
        public AttenuationType DamageAttenuation { get; set; }
        public List<string> Effects { get; set; }
        public short Radius { get; set; }
        public CreatureBase Source { get; set; }
        #endregion

        public virtual void DealDamage(CreatureBase c, Vector2 direction)
        {
            // A zero radius damages only the given creature, with no falloff. Any other radius
            // damages the whole area around that creature's position.
            if (Radius == 0)
            {
                c.TakeDamage(Source, Damage, direction);
            }
            else
            {
                DealDamage(c.Position, direction);
            }

            // The area overload adds its own particles.
            if (Radius == 0 && Effects != null)
            {
                // Particles are spawned at the sphere's own Position, not at the creature hit.
                GameObject.ParticleMultiSystem.AddParticles(Effects, Position, Vector2.Zero);
            }
        }

        public virtual void DealDamage(Vector2 position, Vector2 impactDirection)
        {
            List<CreatureBase> creatures;

            // Which target group is affected?
            if (Aimed)
            {
                // Source must be set on aimed spheres because its team is read here.
                if (Source.Team == Team.Heroes)
                {
                    creatures = GameObject.TeamMembers[Team.Zombies];
                }
                else
                {
                    creatures = GameObject.TeamMembers[Team.Heroes];
                }
            }
            else
            {
                creatures = CreaturesAround;
            }

            // Find affected creatures inside area
            List<CreatureBase> creaturesHit;
            Rectangle area = new Rectangle((int)position.X - Radius, (int)position.Y - Radius, Radius * 2, Radius * 2);
            // Whole bounding boxes are tested against the square area, so a creature is hit as
            // soon as it overlaps the square.
            creaturesHit = creatures.GetCreaturesInBoundingBox(area, false);

            // draw direction has to be normalized...
            Vector2 drawDirection = Vector2.Zero;
            drawDirection.Normalize();
            float attenuationFactor = 1;

            // Deal damage to all creatures inside the bounds
            for (int i = 0; i < creaturesHit.Count(); i++)
            {
                // Skip if this creature is affected by aimed weapon but is on the same team as the source
                if (Aimed && (creaturesHit[i].Team == Source.Team))
                    continue;

                drawDirection = creaturesHit[i].Position - Position;

                // for creatures exactly in the middle, do not randomize the impact angle for
                // more interesting behavior with daggers/fire particles
                // this is useful when mage (to some degree) is standing right below the zombone
                if (drawDirection == Vector2.Zero)
                {
                    drawDirection = impactDirection;
                }

                drawDirection.Normalize();

                // damage the creature if the source is someone else than itself
                if (Source != creaturesHit[i])
                {
                    // Capped at Radius, so a creature overlapping the square beyond the radius
                    // gets no damage instead of a negative factor.
                    float distance = Math.Min((position - creaturesHit[i].Position).Length(), Radius);

                    switch (DamageAttenuation)
                    {
                        case AttenuationType.None:
                            attenuationFactor = 1;
                            break;

                        case AttenuationType.SquareRoot:
                            // Falloff uses the distance from the impact point. Example with Radius
                            // 100 and distance 50: Linear 0.5, SquareRoot about 0.71, Squared
                            // 0.25, Cubic 0.125.
                            attenuationFactor = ((Radius - distance) / Radius);
                            attenuationFactor = (float)Math.Sqrt(attenuationFactor);
                            break;

                        case AttenuationType.Linear:
                            attenuationFactor = ((Radius - distance) / Radius);
                            break;

                        case AttenuationType.Squared:
                            attenuationFactor = ((Radius - distance) / Radius);
                            attenuationFactor *= attenuationFactor;
                            break;

                        case AttenuationType.Cubic:
                            attenuationFactor = ((Radius - distance) / Radius);
                            attenuationFactor = attenuationFactor * attenuationFactor * attenuationFactor;
                            break;
                    }

                    // Casting to short truncates. Example: 0.5 × 600 gives 300, and 0.71 × 600
                    // gives 425.
                    creaturesHit[i].TakeDamage(Source, (short)(attenuationFactor * Damage), drawDirection);

                }
            }

            // add particles to the effect if defined
            if (Effects != null)
            {
                GameObject.ParticleMultiSystem.AddParticles(Effects, Position, Vector2.Zero);
            }
        }

    }
}
