/*
 * Gives a creature a fixed set of special attacks. Four weapons are fetched from
 * Loader.WeaponLoader and owned by that creature, and other methods drop explosives, mines, traps
 * and novas into Playfield.GameObjectManager at a given position. The static Sound and
 * ParticleMultiSystem services are shared by all instances and must be assigned before any method
 * that uses them runs. The constructor also builds a ring of direction vectors, which the
 * starfire, galaxyfire and chaosfire methods reuse by firing one shot along each vector.
 */
using System;
using Microsoft.Xna.Framework;
using TorteNor;
using ScreenManagement.Services;

namespace AlroZa.Creatures.Specials
{
    /// <summary>
    /// a container class for the special objects and weaponry that are introduced by the
    /// battle gear unlock level. The battle gear is meant to unlimitedly fulfill command actions
    /// that are triggered by the user.
    /// </summary>
    internal class BattleGear
    {        
        #region(SERVICES)
        /// <summary>
        /// sound master that is associated with the current level
        /// </summary>
        public static ISoundMaster Sound;

        /// <summary>
        /// the IParticleMultiSystem instance that is associated with the current level
        /// </summary>
        public static IParticleMultiSystem ParticleMultiSystem;
        
        #endregion        
                
        /// <summary>
        /// The creature passed to the constructor; its Position and Orientation aim the
        /// flamethrower and place the sounds of the ring attacks.
        /// </summary>
        private Creature parent;

        private Weapon flamethrower_;
        private Weapon starFireLauncher_;
        private Weapon galaxyFireLauncher_;
        private Weapon chaosFireLauncher_;

        /// <summary>
        /// Number of shots in each ring attack and number of vectors the constructor builds, so
        /// after construction the list below holds exactly this many entries.
        /// </summary>
        private int starfireProjectileCount_ = 16;
        System.Collections.Generic.List<Vector2> starFireDirectionVectors_ = new System.Collections.Generic.List<Vector2>();

        /// <summary>
        /// Initializes a new instance of BattleGear class
        /// </summary>
        /// <param name="creature">the Creature instance that is the parent of this battle gear instance</param>
        public BattleGear(Creature creature)
        {            
            // a reference to the creature instance
            parent = creature;

            // instantiate weapons
            flamethrower_ = Loader.WeaponLoader.GetWeapon(6);
            // Setting Owner right after each load ties every shot from these weapons to the parent
            // creature.
            flamethrower_.Owner = creature;

            starFireLauncher_ = Loader.WeaponLoader.GetWeapon(7);
            starFireLauncher_.Owner = creature;

            galaxyFireLauncher_ = Loader.WeaponLoader.GetWeapon(9);
            galaxyFireLauncher_.Owner = creature;

            chaosFireLauncher_ = Loader.WeaponLoader.GetWeapon(10);
            chaosFireLauncher_.Owner = creature;

            for (int i = 0; i < starfireProjectileCount_; i++)
            {
                // Splits the full circle evenly: with 16 shots each step is 2π/16, i.e. 22.5
                // degrees, so i = 4 gives π/2.
                float angle = (MathHelper.TwoPi / starfireProjectileCount_) * i;
                // Sine goes to X and cosine to Y, so i = 0 yields (0, 1) and i = 4 yields (1, 0);
                // every vector has length 1.
                starFireDirectionVectors_.Add(new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle)));
            }
        }

        public void PlaceExplosive(Vector2 position, TorteNor.CreatureBase source, short damage, short radius, short lifeTime, bool playPlacingSound, int soundId)
        {
            // The bomb type defaults to HeroBomb.
            PlaceExplosive(position, source, damage, radius, lifeTime, playPlacingSound, soundId, Explosive.BombType.HeroBomb); 
        }

        public void PlaceExplosive(Vector2 position, TorteNor.CreatureBase source, short damage, short radius, short lifeTime, bool playPlacingSound, int soundId, Explosive.BombType bombType)
        {            
            var explosive = new Explosive(position, soundId, bombType);
            // Each placed object fetches its damage sphere from the loader and then sets Source on
            // it, so the damage it deals is attributed to the given creature.
            explosive.DamageSphere = Loader.DamageSphereLoader.GetDamageSphere(4);
            explosive.DamageSphere.Source = source;
            explosive.Damage = damage;
            explosive.Radius = radius;
            explosive.LifeTime = lifeTime;
            Playfield.GameObjectManager .AddObject(explosive, position);
            
            // The sound id handed to the Explosive constructor is separate from this optional
            // placing sound, which is always the "placeExplosive" effect played at the drop
            // position.
            if (playPlacingSound)
            {
                Sound.PlaySfx("placeExplosive", position);
            }
        }        

        public void PlaceProximityMine(Vector2 position, TorteNor.CreatureBase source, short damage, short radius)
        {            
            var proximityMine = new ProximityMine(position);
            // Uses the same damage sphere id as explosives, but sets no lifetime and plays no
            // sound.
            proximityMine.DamageSphere = Loader.DamageSphereLoader.GetDamageSphere(4);
            proximityMine.DamageSphere.Source = source;
            proximityMine.Damage = damage;
            proximityMine.Radius = radius;            
            Playfield.GameObjectManager.AddObject(proximityMine, position);
        }        

        public void PlaceTrap(Vector2 position, TorteNor.CreatureBase source)
        {            
            var spikeTrap = new SpikeTrap(position);
            // Only the damage sphere and its source are set here; damage and radius are not
            // assigned.
            spikeTrap.DamageSphere = Loader.DamageSphereLoader.GetDamageSphere(6);
            spikeTrap.DamageSphere.Source = source;
            Playfield.GameObjectManager.AddObject(spikeTrap, position);
        }        
        
        public void LaunchNova(Vector2 position, TorteNor.CreatureBase source, int damage)
        {            
            // The fixed 250 goes to the Nova constructor together with the source and damage.
            var nova = new Nova(position, 250, source, damage);            
            Playfield.GameObjectManager.AddObject(nova, position);
        }

        public void ThrowFlames()
        {                        
            // Atan2 turns the orientation into an angle in radians, which is converted to degrees
            // for the particle system; an orientation of (0, 1) gives 90 degrees.
            float angle = (float)Math.Atan2(parent.Orientation.Y, parent.Orientation.X);
            float degrees = MathHelper.ToDegrees(angle);
            Vector2 particlePosition = parent.Position + parent.Orientation * 30; 
            
            ParticleMultiSystem.AddParticles("flamethrowerSystem", particlePosition, Vector2.Zero, degrees, false);                
            // The particle burst and the weapon shot are issued separately, both along the
            // creature's current Orientation.
            flamethrower_.Shoot(parent.Orientation);                                        
        }

        public void LaunchStarfire()
        {            
            // One sound plays per launch, then one shot is fired per precomputed vector, so a
            // launch fires starfireProjectileCount_ shots in evenly spaced directions.
            Sound.PlaySfx("starfire", parent.Position);
            for (int i = 0; i < starfireProjectileCount_; i++)
            {                                                              
                starFireLauncher_.Shoot(starFireDirectionVectors_[i]);
            }
        }

        public void LaunchGalaxyfire()
        {            
            // Galaxyfire uses the same ring of directions as starfire; only the weapon and the
            // sound name differ.
            Sound.PlaySfx("galaxyfire", parent.Position);
            for (int i = 0; i < starfireProjectileCount_; i++)
            {                                                              
                galaxyFireLauncher_.Shoot(starFireDirectionVectors_[i]);
            }
        }

        public void LaunchChaosfire()
        {            
            // Chaosfire plays the "galaxyfire" sound and fires its own weapon along the same ring.
            Sound.PlaySfx("galaxyfire", parent.Position);
            for (int i = 0; i < starfireProjectileCount_; i++)
            {                                                              
                chaosFireLauncher_.Shoot(starFireDirectionVectors_[i]);
            }
        }

    }
}
