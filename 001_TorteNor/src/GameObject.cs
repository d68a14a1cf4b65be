using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ScreenManagement.Services;
using MiroDor.Graphics;

namespace TorteNor
{
    /// <summary>
    /// Provides a base class for all objects participating in a game.
    /// </summary>
    public abstract class GameObject : ILightSource
    {
        /// <summary>
        /// The currently shown animation
        /// </summary>
        protected Animation animation_ = new Animation();

        /// <summary>
        /// The object's status.
        /// </summary>
        protected bool active_;

        /// <summary>
        /// The boundary for activation and collision detection.
        /// </summary>
        protected Rectangle boundingBox_;

        /// <summary>
        /// The boundary for damage dealing
        /// </summary>
        protected Rectangle hitBox_;

        /// <summary>
        /// The number of milliseconds till the object is destroyed
        /// </summary>
        protected int lifeTime_;

        /// <summary>
        /// The number of milliseconds the object is alive (since its activation)
        /// </summary>
        protected int timeAlive_;

        /// <summary>
        /// The position within the game zone.
        /// </summary>
        protected Vector2 position_;

        /// <summary>
        /// The object's orientation.
        /// </summary>
        protected Vector2 orientation_ = Vector2.UnitY;

        /// <summary>
        /// Denotes whether or not creatures can walk over the object
        /// </summary>
        protected bool isBlocking_;

        /// <summary>
        /// Denotes whether or not the object is able to move
        /// </summary>
        protected bool isStationary_;

        /// <summary>
        /// Shared by every game object. Nova reads it once in its constructor, so it must be
        /// assigned before any Nova is created.
        /// </summary>
        public static List<CreatureBase> CreaturesAround;

        /// <summary>
        /// Projectile.Update looks up both Team.Zombies and Team.Heroes here, so both keys must be
        /// present before any projectile is updated.
        /// </summary>
        public static Dictionary<Team, List<CreatureBase>> TeamMembers;

        /// <summary>
        /// The object's sound service.
        /// </summary>
        public static ISoundMaster Sound;

        public static IParticleMultiSystem ParticleMultiSystem;

        /// <summary>
        /// Gets / Sets the object's status.
        /// </summary>
        public bool Active
        {
            get { return active_; }
            set { active_ = value; }
        }

        /// <summary>
        /// Gets / Sets the current animation
        /// </summary>
        public Animation Animation
        {
            get { return animation_; }
            set { animation_ = value; }
        }

        /// <summary>
        /// Gets / Sets the bounding rectangle.
        /// </summary>
        public Rectangle BoundingBox
        {
            get { return boundingBox_; }
            set { boundingBox_ = value; }
        }

        /// <summary>
        /// Gets / Sets the hit rectangle.
        /// </summary>
        public Rectangle HitBox
        {
            get { return hitBox_; }
            set { hitBox_ = value; }
        }

        /// <summary>
        /// Gets / Sets a value which determines
        /// after how much time (in ms) the object will be deactivated.
        /// A value of 0 indicates 'unlimited' time.
        /// </summary>
        public int LifeTime
        {
            get { return lifeTime_; }
            set { lifeTime_ = value; }
        }

        /// <summary>
        /// Gets / Sets the time the object has been alive
        /// (in ms).
        /// </summary>
        /// The object's time is synced with the object's LifeTime.
        public int TimeAlive
        {
            get { return timeAlive_; }
            set { timeAlive_ = value; }
        }

        public int RemainingLifeTime
        {
            // Goes negative once TimeAlive passes LifeTime. Example: LifeTime 500 and TimeAlive
            // 420 give 80.
            get { return lifeTime_ - timeAlive_; }
        }

        /// <summary>
        /// Gets / sets the object's position (centered).
        /// </summary>
        public Vector2 Position
        {
            get { return position_; }
            set 
            { 
                // The light position follows the object at a fixed height of 25. Writes to
                // position_ that bypass this setter only reach the light on the next Update or
                // LightUpdate.
                position_ = value;
                ((ILightSource)this).Position = new Vector3(value.X, value.Y, 25);
            }
        }

        /// <summary>
        /// Gets / Sets the orientation of the object, given as a normalized direction vector
        /// </summary>
        public Vector2 Orientation
        {
            get { return orientation_; }
            set { orientation_ = value; }
        }

        /// <summary>
        /// Gets / Sets if the object can be walked over
        /// </summary>
        public bool IsBlocking
        {
            get { return isBlocking_; }
            set { isBlocking_ = value; }
        }


        /// <summary>
        /// Gets / Sets the value, showing if this object is stationary
        /// </summary>
        public bool IsStationary
        {
            get { return isStationary_; }
            set { isStationary_ = value; }
        }

        public Team Team
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a new 'GameObject' instance.
        /// </summary>
        public GameObject()
        {

        }

        /// <summary>
        /// Creates a new 'GameObject' instance by cloning the characteristics and settings given
        /// by the parameter.
        /// 
        /// </summary>
        /// Do NOT clone the position of the GameObject
        /// <param name="toCopy">
        /// The <see cref="GameObject" /> instance to clone.
        /// </param>
        public GameObject(GameObject toCopy)
        {
            // Position, Active and TimeAlive are not copied. The caller has to set them after
            // cloning.
            CloneFrom(toCopy);
        }

        /// <summary>
        /// The light settings are copied except Radius and Position. Projectile.CloneFrom adds
        /// Radius.
        /// </summary>
        public void CloneFrom(GameObject toClone)
        {
            // Each clone gets its own Animation instance, so advancing one clone's frames does not
            // touch the template.
            animation_ = new Animation(toClone.animation_);
            boundingBox_ = toClone.boundingBox_;
            hitBox_ = toClone.hitBox_;
            LifeTime = toClone.LifeTime;
            orientation_ = toClone.Orientation;
            isBlocking_ = toClone.isBlocking_;
            isStationary_ = toClone.isStationary_;
            Team = toClone.Team;
            ((ILightSource)this).Attenuation = ((ILightSource)toClone).Attenuation;
            ((ILightSource)this).Color = ((ILightSource)toClone).Color;
            ((ILightSource)this).Intensity = ((ILightSource)toClone).Intensity;
            ((ILightSource)this).MaxRadius = ((ILightSource)toClone).MaxRadius;
        }

        /// <summary>
        /// Sets the object's status to inactive.
        /// </summary>
        public virtual void Kill()
        {
            active_ = false;
        }


        /// <summary>
        /// Plays a sfx using the global sound master
        /// </summary>
        /// <param name="name">The name of the sfx</param>
        /// <param name="position">The pos from where the sound origins, in world coordinates</param>
        protected void PlaySound(string name, Vector2 position)
        {
            Sound.PlaySfx(name, position);
        }

        /// <summary>
        /// The direction is not normalized here, so a non-unit vector scales the push. The bounding
        /// box, hit box and light only follow on the next Update or LightUpdate.
        /// </summary>
        public virtual void PushTowards(Vector2 direction, int distance)
        {
            position_.X += distance * direction.X;
            position_.Y += distance * direction.Y;
        }

        /// <summary>
        /// Only re-centers the light and the boxes. The animation and the life time do not advance.
        /// </summary>
        public virtual void LightUpdate(GameTime gameTime)
        {
            ((ILightSource)this).Position = new Vector3(Position.X, Position.Y, 25);
            // The boxes are centered on the position, using integer halves. Example: position
            // (100, 50) with a 20x10 box gives X 90, Y 45.
            boundingBox_.X = (int)(position_.X - boundingBox_.Width / 2);
            boundingBox_.Y = (int)(position_.Y - boundingBox_.Height / 2);
            hitBox_.X = (int)(position_.X - hitBox_.Width / 2);
            hitBox_.Y = (int)(position_.Y - hitBox_.Height / 2);
        }

        public virtual void Update(GameTime gameTime)
        {
            if (animation_ != null)
            {
                animation_.Update(gameTime);
            }

            //Update current life time
            if (LifeTime != 0)
            {
                // Milliseconds is only the millisecond component of the elapsed TimeSpan, not its
                // total length.
                timeAlive_ += gameTime.ElapsedGameTime.Milliseconds;
                // The comparison is strict, so the object survives the frame where TimeAlive
                // equals LifeTime. Example: LifeTime 100 with 16 ms frames deactivates at 112.
                if (timeAlive_ > LifeTime)
                {
                    active_ = false;
                    // active_ is cleared before the virtual Kill runs, so overrides already see
                    // the object as inactive.
                    Kill();
                }
            }
            ((ILightSource)this).Position = new Vector3(Position.X, Position.Y, 25);
            boundingBox_.X = (int)(position_.X - boundingBox_.Width / 2);
            boundingBox_.Y = (int)(position_.Y - boundingBox_.Height / 2);
            hitBox_.X = (int)(position_.X - hitBox_.Width / 2);
            hitBox_.Y = (int)(position_.Y - hitBox_.Height / 2);
        }
        /// <summary>
        /// These are explicit interface members, so the light values can only be reached through an
        /// ILightSource cast.
        /// </summary>
        float ILightSource.Intensity
        {
            get;
            set;
        }

        int ILightSource.Radius
        {
            get;
            set;
        }

        int ILightSource.MaxRadius
        {
            get;
            set;
        }

        Vector3 ILightSource.Color
        {
            get;
            set;
        }

        Vector3 ILightSource.Position
        {
            get;
            set;
        }

        TAttenuation ILightSource.Attenuation
        {
            get;
            set;
        }
    }
}
