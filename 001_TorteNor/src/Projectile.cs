using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiroDor.Graphics;

namespace TorteNor
{
    /// <summary>
    /// Provides a class representing a projectile
    /// which will be managed within a 'GameObjectPool'.
    /// </summary>
    public class Projectile : GameObject
    {
        /// <summary>
        /// Shared by all projectiles. A projectile is deactivated once its center leaves this
        /// rectangle; the edges still count as inside.
        /// </summary>
        public static Rectangle PlayfieldBoundary;

        #region Fields

        /// <summary>
        /// The direction (normalized) in which the projectile moves.
        /// </summary>
        private Vector2 direction_;

        /// <summary>
        /// Only piercing projectiles fill this list. It keeps one creature from being damaged again
        /// on every frame it still overlaps the projectile.
        /// </summary>
        private List<CreatureBase> CreatureHits = new List<CreatureBase>();
        
        #endregion
        #region Properties

        /// <summary>
        /// The animation to be played for this projectile
        /// </summary>
        public short AnimationId
        {
            get;
            set;
        }

        /// <summary>
        /// The object used to deal damage
        /// </summary>
        public DamageSphere DamageSphere
        {
            get;
            set;
        }

        /// <summary>
        /// Gets / Sets the direction in which the projectile moves.
        /// </summary>
        public Vector2 Direction
        {
            get { return direction_; }
            set 
            { 
                direction_ = value;
                // The orientation follows the direction so that the sprite is drawn rotated along
                // its path.
                direction_.Normalize();
                orientation_ = direction_;
            }
        }

        /// <summary>
        /// The ID of the specific projectile
        /// </summary>
        public short Id
        {
            get;
            set;
        }

        public bool IsPiercing
        {
            get;
            set;
        }

        /// <summary>
        /// The creature, which shot the projectile
        /// </summary>
        public CreatureBase Source
        {
            get;
            set;
        }

        /// <summary>
        /// Gets / Sets the velocity of the projectile
        /// </summary>
        public byte Velocity
        {
            get;
            set;
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Creates a new 'Projectile' instance.
        /// </summary>
        public Projectile()
        {

        }

        /// <summary>
        /// Creates a new 'Projectile' instance by cloning the characteristics and settings given
        /// by the parameter.
        /// </summary>
        /// <param name="toCopy">
        /// The 'Projectile' instance to clone.
        /// </param>
        public Projectile(Projectile toCopy)
        {
            CloneFrom(toCopy);
        }

        public void CloneFrom(Projectile original)
        {
            base.CloneFrom(original);
            lifeTime_ = original.lifeTime_;
            AnimationId = original.AnimationId;
            Id = original.Id;
            IsPiercing = original.IsPiercing;
            // A pooled projectile that is reused must not skip the creatures hit on its previous
            // flight.
            CreatureHits.Clear();
            ((ILightSource)this).Intensity = ((ILightSource)original).Intensity;
            ((ILightSource)this).Color = ((ILightSource)original).Color;
            ((ILightSource)this).Radius = ((ILightSource)original).Radius;
        }

        #endregion
        #region Methods

        public override void LightUpdate(GameTime gameTime)
        {
            // Moves by Velocity units per call, with no scaling by frame time. Example: direction
            // (0.6, 0.8) and Velocity 10 move it by (6, 8).
            Position += Direction * (float)Velocity;

            if (Position.X < PlayfieldBoundary.Left || Position.X > PlayfieldBoundary.Right ||
                    Position.Y < PlayfieldBoundary.Top || Position.Y > PlayfieldBoundary.Bottom)
            {
                active_ = false;
            }
        }
        /// <summary>
        /// Updates the projectile.
        /// </summary>
        /// <param name="gameTime">A snapshot of the timing values for the current update cycle.</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            List<CreatureBase> creaturesMayHurt;

            // The target list depends on the source's team, so Source must be set before the first
            // Update. Any team other than Heroes targets the heroes.
            if (Source.Team == Team.Heroes)
            {
                creaturesMayHurt = TeamMembers[Team.Zombies];
            }
            else
            {
                creaturesMayHurt = TeamMembers[Team.Heroes];
            }

            // The hit test runs before this frame's move, so it checks the position reached on the
            // previous frame.
            CreatureBase hitCreature = CollisionDetection.GetCreatureHitAtPosition(creaturesMayHurt, Position);

            if(hitCreature != null
                && hitCreature != Source
                && hitCreature.Team != Source.Team
                && ! CreatureHits.Contains(hitCreature))
            {
                // The damage sphere is placed at the impact point, and the flight direction is
                // passed on as the hit direction.
                DamageSphere.Position = Position;
                DamageSphere.DealDamage(hitCreature, Direction);

                if(IsPiercing)
                {
                    CreatureHits.Add(hitCreature);
                }
                else
                {
                    // A non-piercing projectile stops at its first hit but still moves once more
                    // this frame.
                    active_ = false;
                }
            }

            //Update position
            Position += Direction * (float)Velocity;

            //Outside of boundaries?
            if (Position.X < PlayfieldBoundary.Left || Position.X > PlayfieldBoundary.Right ||
                    Position.Y < PlayfieldBoundary.Top || Position.Y > PlayfieldBoundary.Bottom)
            {
                active_ = false;
            }
        }
        #endregion
    }
}
