/*
 * Models a bomb that animates, flashes a light and, once it is no longer active, deals area damage
 * through its DamageSphere and plays an explosion sound. The constructor picks a sprite by bomb
 * type and a sound by number. Update lets GameObject.Update advance the animation and lifetime
 * first, then checks Active to trigger the blast, so DamageSphere must be assigned before the
 * object turns inactive.
 */
using Microsoft.Xna.Framework;
using MiroDor.Graphics;

namespace TorteNor
{
    public class Explosive : GameObject
    {
        private string soundName_;

        public short Damage { get; set; }

        public DamageSphere DamageSphere;

        public short Radius { get; set; }

        public enum BombType
        {
            HeroBomb,
            OverlordBomb,
        }

        /// <summary>
        /// The one-argument form uses sound 1 and the hero bomb sprite.
        /// </summary>
        public Explosive(Vector2 position) : this(position, 1, BombType.HeroBomb) { }

        public Explosive(Vector2 position, int soundId, BombType bombType)
        {
            position_ = position;

            animation_ = new Animation();
            animation_.FrameCount = 4;
            animation_.FrameDuration = 75;
            animation_.FrameSize = new Vector2(20f, 20f);

            switch (bombType)
            {
                case BombType.HeroBomb:
                    animation_.SpriteName = "bomb";
                    break;
                case BombType.OverlordBomb:
                    animation_.SpriteName = "overlordbomb";
                    break;
            }

            animation_.SpriteSheet = "gameObjects";
            active_ = true;

            ((ILightSource)this).Color = new Vector3(1, 0.55f, 1);
            // Sound ids other than 1, 2 or 3 leave soundName_ unset.
            switch (soundId)
            {
                case 1:
                    soundName_ = "explosive";
                    break;
                case 2:
                    soundName_ = "bomberExplosive";
                    break;
                case 3:
                    soundName_ = "bomb-gentle";
                    break;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The light shows (radius 100) only while frame 1 of the four 75 ms frames is on
            // screen, so it flashes once per 300 ms cycle.
            if (animation_.CurrentFrame == 1)
            {
                ((ILightSource)this).Radius = 100;
            }
            else
            {
                ((ILightSource)this).Radius = 0;
            }

            // Damage, radius and position are copied into the sphere just before it deals damage,
            // so the blast uses this explosive's values.
            if (! Active)
            {
                DamageSphere.Position = position_;
                DamageSphere.Damage = Damage;
                DamageSphere.Radius = Radius;
                DamageSphere.DealDamage(position_, Vector2.Zero);
                PlaySound(soundName_, position_);
            }
        }
    }
}
