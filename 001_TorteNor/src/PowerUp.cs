/*
 * A pickup carrying the effect data a hero receives. Its glowing sprite scales in over the first
 * second of life and scales out near the end. Update derives the draw scale from the inherited
 * timers and sets the light radius from that scale, for example half of MaxRadius at scale 0.5.
 * Copies are made from a template with the copy constructor, which starts them invisible.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using MiroDor.Graphics;

namespace TorteNor
{
    /// <summary>
    /// The powerup types handle powerups taken by heroes.
    /// </summary>
    public class PowerUp : GameObject
    {
        public PowerUp()
        {
            // New instances are active with full light intensity.
            active_ = true;
            ((ILightSource)this).Intensity = 1.0f;
        }

        public PowerUp(PowerUp toCopy) : base(toCopy)
        {
            Id = toCopy.Id;
            Type = toCopy.Type;

            if (toCopy.Attributes != null)
            {
                // Cloned so that changes to this copy's Attributes do not reach the template.
                Attributes = toCopy.Attributes.Clone();
            }

            ClassTarget = toCopy.ClassTarget;
            Duration = toCopy.Duration;
            Level = toCopy.Level;
            Points = toCopy.Points;
            PowerBomb = toCopy.PowerBomb;
            NovaBomb = toCopy.NovaBomb;
            Starfire = toCopy.Starfire;
            Galaxyfire = toCopy.Galaxyfire;
            Invincibility = toCopy.Invincibility;
            WeaponDamage = toCopy.WeaponDamage;
            WeaponProjectiles = toCopy.WeaponProjectiles;
            WeaponDirections = toCopy.WeaponDirections;
            WeaponPiercing = toCopy.WeaponPiercing;
            WeaponTarget = toCopy.WeaponTarget;
            Modifier = toCopy.Modifier;
            Target = toCopy.Target;
            Name = toCopy.Name;
            ((ILightSource)this).Color = ((ILightSource)toCopy).Color;
            ((ILightSource)this).MaxRadius = ((ILightSource)toCopy).MaxRadius;

            Animation.Alpha = 0.7f;

            active_ = true;
            // Starts at scale 0, and Update then grows it.
            Animation.DrawScale = 0f;
            Sound = toCopy.Sound;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The grow-in follows the fourth power of time: at 500 ms the scale is 0.5^4 = 0.0625,
            // and at 900 ms it is about 0.66.
            if (timeAlive_ < 1000)
            {
                Animation.DrawScale = (float) Math.Pow(
                    (float)timeAlive_ / 1000d,
                    4.0d
                    );
            }
            else if (lifeTime_ - timeAlive_ < 1000)
            {
                // The extra 500 ms keeps the scale at 1 until half a second before the end, then
                // shrinks it. With lifeTime 10000, timeAlive 9800 gives 0.7^4 ≈ 0.24, while
                // timeAlive 9200 gives 1.3^4, which the clamp cuts to 1.
                Animation.DrawScale = (float)Math.Pow(
                    ((float)lifeTime_ + 500 - (float)timeAlive_) / 1000d,
                    4.0d
                    );
                Animation.DrawScale = Math.Min(1f, Animation.DrawScale);
            }

            ((ILightSource)this).Radius = (int)((float)((ILightSource)this).MaxRadius * Animation.DrawScale);
        }

        #region Fields

        public int Id;
        public PowerUpType Type;
        public Attributes Attributes;
        public byte Level;
        public short Points;
        public bool Invincibility;
        public bool PowerBomb;
        public bool NovaBomb;
        public bool Starfire;
        public bool Galaxyfire;
        public short WeaponDamage;
        public byte WeaponProjectiles;
        public byte WeaponDirections;
        public bool WeaponPiercing;
        public Modifier Modifier;
        public PowerUpTarget Target;
        public string ClassTarget;
        public string WeaponTarget;
        public int Duration;
        public string Name;
        public string Sound;
        #endregion

    }
}
