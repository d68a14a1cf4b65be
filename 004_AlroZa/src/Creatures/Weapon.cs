using System;
using System.Collections.Generic;
using TorteNor;
using AlroZa.Loader;
using Microsoft.Xna.Framework;

namespace AlroZa.Creatures
{
    /// <summary>
    /// Holds a weapon's stats and builds its projectiles from the shared Playfield pool.
    /// </summary>
    class Weapon
    {
        #region Properties

        public short BaseDamage { get; set; }
        public byte DamageLevel { get; set; }
        public DamageSphere DamageSphere { get; set; }
        public byte Directions { get; set; }
        public short Id { get; set; }
        public string Name { get; set; }

        CreatureBase owner_;
        public CreatureBase Owner
        {
            get { return owner_; }
            set
            {
                owner_ = value;
                // Setting the owner also sets the damage sphere's source, so DamageSphere must be
                // set before Owner.
                DamageSphere.Source = value;
            }
        }

        public Projectile BaseProjectile { get; set; }
        public byte ProjectileCount { get; set; }
        public bool ProjectilePiercing { get; set; }
        public float ProjectileSpreadAngle { get; set; }
        public byte ProjectileVelocity { get; set; }
        public short Reach { get; set; }
        public bool IsSecondaryWeapon { get; set; }
        public WeaponType Type { get; set; }

        //Projectile spawn positions, 0,0 = Center of body
        public Vector2 PositionOffset { get; set; }

        #endregion Properties

        #region Constructors

        public Weapon() { }

        /// <summary>
        /// A null source leaves every property at its default. A copy starts at DamageLevel 0 with
        /// a newly constructed DamageSphere, and Owner is not copied.
        /// </summary>
        public Weapon(Weapon toCopy)
        {
            if (toCopy == null)
                return;

            //Fill in the former parameter-based constructor here for the sake of readability
            this.BaseDamage = toCopy.BaseDamage;
            this.DamageLevel = 0;
            this.DamageSphere = new DamageSphere(toCopy.DamageSphere);
            this.Directions = toCopy.Directions;
            this.Id = toCopy.Id;
            this.Name = toCopy.Name;
            this.BaseProjectile = toCopy.BaseProjectile;
            this.PositionOffset = toCopy.PositionOffset;
            this.IsSecondaryWeapon = toCopy.IsSecondaryWeapon;
            this.ProjectileCount = toCopy.ProjectileCount;
            this.ProjectilePiercing = toCopy.ProjectilePiercing;
            this.ProjectileSpreadAngle = toCopy.ProjectileSpreadAngle;
            this.ProjectileVelocity = toCopy.ProjectileVelocity;
            this.Reach = toCopy.Reach;
            this.Type = toCopy.Type;
        }

        #endregion

        #region PowerUps

        public void InvokePowerUp(PowerUp powerUp)
        {
            // Secondary weapons ignore power-ups entirely.
            if (IsSecondaryWeapon)
                return;

            //Reset piercing
            ProjectilePiercing = powerUp.WeaponPiercing;

            // Piercing above is taken from every power-up, but only Modifier.Add adds stats.
            // Directions, ProjectileCount and DamageLevel are bytes and wrap past 255, so 250 + 10
            // gives 4.
            if (powerUp.Modifier == Modifier.Add)
            {
                DamageSphere.Damage += powerUp.WeaponDamage;
                if (powerUp.WeaponDamage > 0)
                    DamageLevel += 1;
                Directions += powerUp.WeaponDirections;
                ProjectileCount += powerUp.WeaponProjectiles;
            }
        }

        public void ResetStats()
        {
            // Restores stats from the loader's template by Id. The damage sphere is fetched again
            // by its current Id, its damage is set to BaseDamage, and it is reattached to the
            // owner.
            Weapon w = WeaponLoader.GetWeapon(Id);

            BaseDamage = w.BaseDamage;
            Directions = w.Directions;
            ProjectilePiercing = w.ProjectilePiercing;
            ProjectileCount = w.ProjectileCount;

            DamageLevel = 0;
            DamageSphere = DamageSphereLoader.GetDamageSphere(DamageSphere.Id);
            DamageSphere.Damage = BaseDamage;
            DamageSphere.Source = owner_;
        }

        #endregion

        #region Projectile Logic

        private Projectile GetProjectile()
        {
            // Returns null for non-ranged weapons and whenever the pool has no free object.
            if (Type == WeaponType.Ranged)
            {
                //Watch out, always possibility of null
                Projectile p = Playfield.ProjectilePool.GetFreeObject();

                if (p == null) return null;

                //Load the basic data
                p.CloneFrom(BaseProjectile);

                //Copy the damagesphere as it can be upgraded
                p.DamageSphere = DamageSphere;
                p.Velocity = ProjectileVelocity;
                
                //Copy the hitsphere(s) for the animation
                if (p.AnimationId != 0)
                {
                    p.Animation.CloneFrom(AnimationLoader.GetAnimationModel(p.AnimationId));
                    // Each damage level selects its own block of frames. With 4 frames per block,
                    // level 2 starts at frame 8.
                    p.Animation.FrameOffset = DamageLevel * p.Animation.FrameCount;
                }
                
                //Reset piercing, because all projectiles are stored in the same pool. 
                p.IsPiercing = ProjectilePiercing || BaseProjectile.IsPiercing;

                p.Source = owner_;

                //To be sure
                p.Position = Vector2.Zero;

                return p;
            }
            //Melee not supported yet
            return null;
        }

        /// <summary>
        /// With ProjectileCount 2, each projectile moves 10 units to one side and a new one goes 10
        /// to the other. With 3, the original stays centred and two new ones go 15 units either
        /// side. Other counts add nothing. If the pool runs dry, the partners made so far are kept
        /// and the remaining projectiles get none.
        /// </summary>
        private void MultiplyProjectiles(ref List<Projectile> projectiles)
        {
            //Perform the additional shooting
            List<Projectile> newProjectiles = new List<Projectile>(projectiles.Count * (ProjectileCount - 1));
            foreach (Projectile toDo in projectiles)
            {
                if (ProjectileCount == 2)
                {
                    Projectile p = GetProjectile();
                    if (p == null)
                        break;

                    p.Direction = toDo.Direction;

                    Vector2 vec = toDo.Direction;
                    vec.Normalize();
                    Vector2 left  = new Vector2(-vec.Y, vec.X) * 10;
                    Vector2 right = new Vector2(vec.Y, -vec.X) * 10;
                    toDo.Position += left;
                    // Positions here are relative, and Shoot adds the owner's position afterwards.
                    p.Position = right + toDo.Direction;
                    newProjectiles.Add(p);
                }
                else if (ProjectileCount == 3)
                {
                    // Both partners or none, so no fetched projectile is left unplaced.
                    if (Playfield.ProjectilePool.RemainingObjects < 2)
                        break;
                    Projectile p1 = GetProjectile();
                    Projectile p2 = GetProjectile();
                    if (p1 == null || p2 == null)
                        break;

                    p1.Direction = toDo.Direction;
                    p2.Direction = toDo.Direction;

                    Vector2 vec = toDo.Direction;
                    vec.Normalize();
                    Vector2 left  = new Vector2(-vec.Y, vec.X) * 15;
                    Vector2 right = new Vector2(vec.Y, -vec.X) * 15;
                    p1.Position = left + toDo.Direction;
                    p2.Position = right + toDo.Direction;
                    newProjectiles.Add(p1);
                    newProjectiles.Add(p2);
                }
            }

            //Put the new projectiles in the list
            foreach(Projectile np in newProjectiles)
            {
                projectiles.Add(np);
            }
        }

        #endregion

        /// <summary>
        /// Returns false only if the pool is empty at the start. It builds the spread, then
        /// multiplies it, then moves everything to the owner's position plus the offset.
        /// </summary>
        public bool Shoot(Vector2 shotDirection)
        {
            //Check: Are there any projectiles left?
            if (Playfield.ProjectilePool.RemainingObjects == 0)
            {
                return false;
            }

            //Projectiles all have a direction and position
            List<Projectile> projectiles = new List<Projectile>();
            CreateProjectilesForAllDirections(shotDirection, projectiles);

            // Additionally multiply projectiles if necessary
            if (ProjectileCount > 1)
            {
                // Do the multiplication
                MultiplyProjectiles(ref projectiles);
            }

            //Calculate vector components for creatures oriented around x-axis
            Vector2 forward = shotDirection;
            // PositionOffset.X runs along left and Y along forward. For a shot of (0,1) and an
            // offset of (5,10), left is (1,0) and originOffset is (5,10).
            Vector2 left = new Vector2(shotDirection.Y, -shotDirection.X);

            Vector2 originOffset = PositionOffset.X * left + PositionOffset.Y * forward;

            // Set positions according to weapon's owner's position
            foreach (Projectile p in projectiles)
            {
                p.Position += owner_.Position + originOffset;
            }

            return true;
        }     

        /// <summary>
        /// Makes 1 + Directions / 2 * 2 projectiles, dropping the last right one when Directions is
        /// even. So 5 gives 5 and 4 gives 4. Asin of X assumes a unit-length shotDirection, and the
        /// spread angle is in radians.
        /// </summary>
        private void CreateProjectilesForAllDirections(Vector2 shotDirection, List<Projectile> projectiles)
        {
            Projectile p0 = GetProjectile();
            p0.Direction = shotDirection;
            projectiles.Add(p0);

            // Angle between xUnitVector and Vector shotDirection
            double angle = Math.Asin(shotDirection.X);

            //loop multiple times
            for (int i = 1; i <= Directions / 2; i++)
            {
                //left angle
                double lDir = angle + (i * ProjectileSpreadAngle);
                //right angle
                double rDir = angle - (i * ProjectileSpreadAngle);

                //X and Y components for both vectors
                Vector2 leftVector  = new Vector2((float)Math.Sin(lDir), (float)Math.Cos(lDir));
                Vector2 rightVector = new Vector2((float)Math.Sin(rDir), (float)Math.Cos(rDir));

                //Flip for players...
                if (shotDirection.Y < 0)
                {
                    // Asin returns an angle between -π/2 and π/2, so its cosine is never negative.
                    // Flipping Y keeps the side shots pointing the same way as a downward shot.
                    leftVector.Y = leftVector.Y * -1;
                    rightVector.Y = rightVector.Y * -1;
                }

                Projectile left = GetProjectile();
                if (left == null) return;
                left.Direction = leftVector;
                projectiles.Add(left);

                //even number of directions: the last right projectile is left out
                if ((Directions % 2 == 0) && (i == Directions / 2))
                {
                    continue;
                }

                Projectile right = GetProjectile();
                if (right == null) return;
                right.Direction = rightVector;
                projectiles.Add(right);
            }
        }
    }
}
