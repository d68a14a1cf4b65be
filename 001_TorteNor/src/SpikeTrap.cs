/*
 * A stationary trap run as a state machine. It stays Idle until the arming time runs out and Armed
 * until a non-flying zombie comes within 45 units. It is Triggered while it blinks for the snap
 * delay. It then Snaps, dealing damage once through its DamageSphere, and from then on keeps
 * pushing nearby creatures away. After the snap, a chain of animation callbacks plays the
 * remaining frames, lifts the blocking flag and finally deactivates the trap. DamageSphere must be
 * assigned before the trap snaps.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiroDor.Graphics;

namespace TorteNor
{
    /// <summary>
    /// The spiketrap deals damage to nearby creatures.
    /// </summary>
    public class SpikeTrap : GameObject
    {
        #region Fields
        public DamageSphere DamageSphere;
        public short Damage { get; set; }
        private TimeSpan timeToArm;
        private TimeSpan timeToSnap;
        private Mode mode_;

        private enum Mode
        {
            Idle,
            Armed,
            Triggered,
            Snapped
        }

        private const int TIME_TO_SNAP = 250;

        #endregion

        public SpikeTrap(Vector2 position)
        {
            position_ = position;
            active_ = true;
            Damage = 600;
            isStationary_ = true;
            boundingBox_ = new Rectangle(0, 0, 125, 125);
            animation_ = new Animation();
            animation_.FrameCount = 1;
            animation_.FrameDuration = 0;
            animation_.FrameSize = new Vector2(20, 20);
            animation_.SpriteName = "trap";
            animation_.SpriteSheet = "gameObjects";
            // Zero arming time, so the trap arms on the first Update with any elapsed time.
            timeToArm = new TimeSpan(0, 0, 0, 0);
            // Delay between a zombie triggering the trap and the damage being dealt.
            timeToSnap = new TimeSpan(0, 0, 0, 0, 500);

            ((ILightSource)this).Color = new Vector3(1f, 0.55f, 1f);
            PlaySound("placeExplosive", position_);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            switch (mode_)
            {
                case Mode.Idle:
                    timeToArm -= gameTime.ElapsedGameTime;
                    if (timeToArm < TimeSpan.Zero)
                    {
                        mode_ = Mode.Armed;
                    }
                    break;

                case Mode.Armed:
                    if (CreaturesNearby())
                    {
                        Blink();
                        mode_ = Mode.Triggered;
                    }
                    break;

                case Mode.Triggered:
                    timeToSnap -= gameTime.ElapsedGameTime;
                    if (timeToSnap < TimeSpan.Zero)
                    {
                        Snap();
                        mode_ = Mode.Snapped;
                        // The trap blocks from the snap until the third stage of the animation
                        // chain clears the flag.
                        isBlocking_ = true;
                    }
                    break;

                case Mode.Snapped:
                    // Runs on every Update for as long as the trap stays active, including after
                    // blocking ends. Creatures within 75 units plus half their width are moved 25
                    // units outward each tick.
                    CollisionDetection.PushCreaturesAway(CreaturesAround, position_, 75, 25);
                    break;

                default:
                    break;
            }
        }

        private bool CreaturesNearby()
        {
            List<CreatureBase> creatures;
            List<float> dummy;
            // Only non-flying zombies trigger the trap; the distances are not needed.
            CollisionDetection.GetCreaturesInRadius(CreaturesAround, position_, 45, out creatures, out dummy, Team.Zombies, true);
            return creatures.Count > 0;
        }

        private void Blink()
        {
            // Resetting TimePassed restarts the animation, so the blink begins on frame 0 at once.
            Animation.TimePassed = 0;
            Animation.FrameCount = 2;
            Animation.FrameOffset = 0;
            Animation.FrameDuration = 75;
            Animation.Duration = TIME_TO_SNAP;
        }

        private void Snap()
        {
            DamageSphere.Position = position_;
            DamageSphere.Damage = Damage;
            DamageSphere.DealDamage(position_, Vector2.Zero);
            PlaySound("spikesnap", position_);

            SetupAnimationSequence();
        }

        /// <summary>
        /// Each stage resets TimePassed and installs the next stage as CallbackFunction, which
        /// Animation.Update calls once that stage's Duration is exceeded. The stages are: frames 2
        /// and 3 for 150 ms, frame 3 held for 500 ms, frame 2 for 100 ms, frame 0 for 100 ms, then
        /// deactivation, about 850 ms in all. The callbacks change the trap's own Animation rather
        /// than their parameter.
        /// </summary>
        private void SetupAnimationSequence()
        {
            Animation.TimePassed = 0;

            // make snapping animation
            Animation.FrameCount = 2;
            Animation.FrameOffset = 2;
            Animation.FrameDuration = 75;
            Animation.Duration = 150;
            Animation.CallbackFunction = delegate(Animation a)
            {
                // show open snapped trap for a while
                Animation.TimePassed = 0;
                // FrameCount stays 1 for all remaining stages, so each of them shows only its
                // FrameOffset frame.
                Animation.FrameCount = 1;
                Animation.FrameOffset = 3;
                Animation.FrameDuration = 500;
                Animation.Duration = 500;
                Animation.CallbackFunction = delegate(Animation b)
                {
                    // let trap snap again
                    Animation.TimePassed = 0;
                    Animation.FrameOffset = 2;
                    Animation.FrameDuration = 100;
                    Animation.Duration = 100;
                    Animation.CallbackFunction = delegate(Animation c)
                    {
                        isBlocking_ = false;
                        Animation.TimePassed = 0;
                        Animation.FrameOffset = 0;
                        Animation.CallbackFunction = delegate(Animation d)
                        {
                            active_ = false;
                        };
                    };
                };
            };
        }
    }
}
