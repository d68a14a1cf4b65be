/*
 * An explosive that arms two seconds after it is placed. Once armed it blinks, and it detonates
 * through its DamageSphere as soon as any zombie, flying or not, is within Radius, after which it
 * goes inactive. DamageSphere must be assigned before the mine is armed, since Update uses it
 * without a check.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiroDor.Graphics;

namespace TorteNor
{
    /// <summary>
    /// This towermine deals damage to nearby creatures.
    /// </summary>
    public class ProximityMine : GameObject
    {
        #region Fields
        public DamageSphere DamageSphere;
        public short Damage { get; set; }
        public short Radius { get; set; }
        private TimeSpan timeToArm;
        private bool armed_;
        #endregion

        public ProximityMine(Vector2 position)
        {
            position_ = position;
            active_ = true;
            animation_ = new Animation();
            animation_.FrameCount = 1;
            animation_.FrameDuration = 0;
            animation_.FrameSize = new Vector2(20, 20);
            animation_.SpriteName = "bomb";
            animation_.SpriteSheet = "gameObjects";
            // Two seconds pass before the mine reacts to anything.
            timeToArm = new TimeSpan(0, 0, 0, 2);
            ((ILightSource)this).Color = new Vector3(1f, 0.55f, 1f);

            PlaySound("placeExplosive", position_);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!armed_)
            {
                timeToArm -= gameTime.ElapsedGameTime;
                if (timeToArm < TimeSpan.Zero)
                {
                    Arm();
                }
            }
            else
            {
                List<CreatureBase> creatures;
                // The radius test also adds half of each creature's box width.
                CollisionDetection.GetCreaturesInRadius(CreaturesAround, position_, Radius, out creatures, Team.Zombies);
                if (creatures.Count > 0)
                {
                    // The sphere's position and damage are overwritten with the mine's own values
                    // on every detonation.
                    DamageSphere.Position = position_;
                    DamageSphere.Damage = Damage;
                    DamageSphere.DealDamage(position_, Vector2.Zero);
                    PlaySound("explosive", position_);
                    active_ = false;
                }
                // Once armed, the animation alternates frames 0 and 1 every 75 ms, so the light
                // flashes on every second frame.
                if (this.Animation.CurrentFrame == 1)
                {
                    ((ILightSource)this).Radius = 100;
                }
                else
                {
                    ((ILightSource)this).Radius = 0;
                }
            }
        }

        private void Arm()
        {
            animation_.FrameCount = 2;
            animation_.FrameDuration = 75;
            armed_ = true;     
        }
    }
}
