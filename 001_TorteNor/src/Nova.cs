/*
 * Models an expanding ring around a source creature that grows, fades and pushes enemy creatures
 * outward, damaging each one at most once. The constructor picks the candidates once from
 * CreaturesAround. Each Update grows the draw scale from the time alive, and ApplyEffect works
 * only on that candidate list, so creatures that arrive later are never affected.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiroDor.Graphics;

namespace TorteNor
{
    /// <summary>
    /// Provides a class representing a game object which will be managed
    /// within a GameObjectList.
    /// </summary>
    public class Nova : GameObject
    {
        private const int NOVA_SIZE = 250;

        private CreatureBase source_;

        private List<CreatureBase> creaturesInRange_; 

        private int damage_;

        private List<CreatureBase> dealtDamageList_ = new List<CreatureBase>();

        /// <summary>
        /// Creates a new 'Nova' instance.
        /// </summary>
        public Nova(Vector2 position, int lifeTime, CreatureBase source, int damage)
        {
            lifeTime_ = lifeTime;
            position_ = position;
            source_ = source;
            active_ = true;
            damage_ = damage;

            animation_ = new Animation();
            animation_.FrameCount = 1;
            animation_.FrameSize = new Vector2(NOVA_SIZE, NOVA_SIZE);
            animation_.SpriteName = "priestess_nova";
            animation_.SpriteSheet = "largeEffects";

            animation_.DrawScale = 0;
            ((ILightSource)this).Color = new Vector3(0.6f, 1, 1);
            ((ILightSource)this).Radius = 0;

            //Determine creatures in range

            int radius = (int) (NOVA_SIZE*(lifeTime_/100.0f));
            List<CreatureBase> creatureList;
            List<float> distances;
            // The search radius scales with lifetime: a 500 ms nova searches 250 × 5 = 1250 units,
            // twice the largest radius ApplyEffect reaches at the end of its life.
            CollisionDetection.GetCreaturesInRadius(CreaturesAround, position_, radius, out creatureList, out distances);

            creaturesInRange_ = new List<CreatureBase>(creatureList);
            PlaySound("Nova_Explosion", position_);
        }

        #region Methods

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Scale grows by 1 every 100 ms, so after 200 ms alive it is 2.
            float scale = timeAlive_/100.0f;
            animation_.DrawScale = scale;

            // The last 100 ms fade linearly to transparent, so 40 ms left gives alpha 0.4.
            if (RemainingLifeTime < 100)
            {
                animation_.Alpha = RemainingLifeTime/100.0f;
            }

            ((ILightSource)this).Radius = timeAlive_;
            ApplyEffect();
        }

        private void ApplyEffect()
        {
            // The effect radius is half the drawn size: scale 2 gives 250 × 2 / 2 = 250 units.
            int radius = (int)(NOVA_SIZE * animation_.DrawScale) / 2;


            List<CreatureBase> creatureList;
            List<float> distances;
            CollisionDetection.GetCreaturesInRadius(creaturesInRange_, position_, radius, out creatureList, out distances);

            Vector2 pushDirection;

            foreach (CreatureBase cr in creatureList)
            {
                // source_ must be non-null because its Team is read here. Bosses, stationary
                // creatures and the source's own team are never pushed.
                if (cr != source_ && ! cr.IsBoss && ! cr.IsStationary && cr.Team != source_.Team)
                {
                    pushDirection = cr.Position - position_;

                    // A creature exactly at the centre has no direction to normalise, so it is
                    // skipped.
                    if(pushDirection == Vector2.Zero)
                    {
                        continue;
                    }

                    pushDirection.Normalize();

                    // Each update pushes the creature another 25 units while it stays inside the
                    // radius, but damage lands only once, tracked in dealtDamageList_.
                    cr.Position += pushDirection*25;
                    if (damage_ > 0 && ! dealtDamageList_.Contains(cr))
                    {
                        cr.TakeDamage(source_, damage_, pushDirection);
                        dealtDamageList_.Add(cr);
                    }
                }
            }
        }
        #endregion
    }
}
