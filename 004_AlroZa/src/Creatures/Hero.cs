using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using TorteNor;
using MiroDor.Graphics;
using AlroZa.Creatures.Specials;
using AlroZa.Misc;
using AlroZa.Generators;
using AlroZa.Loader; 

namespace AlroZa.Creatures
{
    /// <summary>
    /// Player-controlled creature that is also a light source. It holds stacked power-ups, one
    /// booster slot waiting to be activated, and a special attack that depends on its class.
    /// </summary>
    class Hero : Creature, ILightSource
    {
        private List<PowerUp> powerUps_ = new List<PowerUp>();
        private PowerUp currentBooster_;
        private CharacterClass class_;

        private TimeSpan damageCooldown_ = TimeSpan.Zero;

        public List<PowerUp> PowerUps { get { return powerUps_;}}
        public PowerUp CurrentBooster { get { return currentBooster_; } set { currentBooster_ = value; } }
        public ScoreCounter ScoreCounter { get; set;}

        public CharacterClass Class
        {
            get { return class_; }
            set
            {
                // create the class specific special
                switch (value)
                {
                    case CharacterClass.Gunner: Special = new GunnerSpecial(); break;
                    case CharacterClass.Rogue: Special = new RogueSpecial(); break;
                    case CharacterClass.Mage: Special = new MageSpecial(); break;
                    case CharacterClass.Priestess: Special = new PriestessSpecial(); break;
                }
                class_ = value;
                // Special must be created before Caster is set, because the assignment goes to the
                // newly created instance.
                Special.Caster = this;
            }
        }
        
        public Hero(Creature baseCreature)
        {
            // Clone first so Attributes and MaxMana come from the base creature before they are
            // used below.
            CloneFrom(baseCreature);

            BattleGear = new BattleGear(this);

            // set light 
            TAttenuation attenuation = new TAttenuation();
            attenuation.Constant = 0;
            // Only linear falloff is set, so the light fades in proportion to distance.
            attenuation.Linear = 3;
            attenuation.Quadratic = 0;
            ((ILightSource)this).Attenuation = attenuation;
            ((ILightSource)this).Intensity = 1.3f;
            ((ILightSource)this).Color = new Vector3(1, 1, 1);
            ((ILightSource)this).Radius = 1536;

            // since mage can't destroy health globes, they are worthless for him,
            // thats why he has a litle mana at the beginning
            Attributes.Mana = Constants.StartupManaFraction * Attributes.MaxMana;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // there are powerups that can be picked up acutally
            PickUpPowerUps();

            // check if some of the active booster has run out
            UpdatePowerUps(gameTime);

            // update the cool down for taking damage, need this for the heros, otherwise they
            // will take too much damage in very short time
            if (damageCooldown_ > TimeSpan.Zero){
                damageCooldown_ -= gameTime.ElapsedGameTime;
            }

            // play that indicator
            if (LowHealthWarning)
            {
                // This cycles from 0 to 2 every 1/3 second. At 0.1 s it gives 3 % 10 / 5 = 0.6.
                // Color clamps values above 1, so red is saturated for half of each cycle.
                float red = (float)(gameTime.TotalGameTime.TotalSeconds * 30 % 10)/5;

                ColorTint = new Color(red, 0.5f, 0.5f);
            }
            else
            {
                ColorTint = Color.White;
            }
        }

        private void PickUpPowerUps()
        {
            if (Playfield.PowerUpManager != null)
            {
                PowerUp powerUp = (PowerUp)Playfield.PowerUpManager.GetGameObject(Position, Constants.PowerUpPickupRange);
                         
                // A freshly dropped power-up can't be taken until its TimeAlive exceeds 1000. It
                // is removed from the field only when TakePowerUp reports success.
                if (powerUp != null && powerUp.TimeAlive > Constants.PowerUpPickupLifeTime &&  TakePowerUp(powerUp, true))
                {
                    Playfield.PowerUpManager.RemoveObject(powerUp);
                }
            }
        }

        private void UpdatePowerUps(GameTime gameTime)
        {
            // update the powerups, they run out at some point
            List<PowerUp> toRemove = new List<PowerUp>();
            // Only non-Upgrade power-ups expire. They are gathered first so that removing them from
            // powerUps_ inside the loop doesn't break the enumeration.
            foreach (PowerUp powerUp in powerUps_.FindAll(p => p.Type != PowerUpType.Upgrade))
            {
                toRemove.Add(powerUp);
            }
            foreach (PowerUp powerUp in toRemove)
            {
                if (powerUp.Duration > 0)
                {
                    // The countdown is truncated to whole milliseconds. The power-up is removed on
                    // the first update that finds Duration at or below 0.
                    powerUp.Duration -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                }
                else
                {
                    powerUps_.Remove(powerUp);
                    // Stats are rebuilt after each removal so the expired effect is dropped right
                    // away.
                    CalculateStats();
                }
            }

            // time out the current booster, if it exists
            if (currentBooster_ != null)
            {
                currentBooster_.Update(gameTime);
            }
        }

        public void ActivateBooster()
        {
            if (currentBooster_ != null)
            {
                // Moves the booster into the active list where its Duration counts down, then
                // empties the slot so a new booster can be picked up.
                powerUps_.Add(CurrentBooster);
                CalculateStats();
                CurrentBooster = null;
            }
        }

        /// <summary>
        /// Stats are rebuilt from BaseAttributes on every call, so power-ups never compound across
        /// calls. Missing life and mana carry over. Example: MaxLife 100, Life 70 gives missing 30.
        /// An Add power-up with MaxLife +50 and Life +20 leaves missing 10, so Life becomes 140.
        /// </summary>
        public void CalculateStats()
        {
            // save current health to be able to adjust life later
            float missingLife = Attributes.MaxLife - Attributes.Life;
            float missingMana = Attributes.MaxMana - Attributes.Mana;
            // calc new life and mana
            Attributes = BaseAttributes.Clone();

            // A secondary weapon keeps its current stats.
            if (!EquippedWeapon.IsSecondaryWeapon)
                EquippedWeapon.ResetStats();

            // The shield is re-enabled below only if an active power-up still grants
            // invincibility.
            shieldActive_ = false;

            // Add and Multiply are applied in list order, so (base + a) * m differs from base * m
            // + a.
            foreach (PowerUp powerUp in powerUps_)
            {
                // Check where the powerup takes effect
                if (powerUp.Target == PowerUpTarget.Character || powerUp.Target == PowerUpTarget.Both)
                {
                    // add up the attributes from powerups to current stats
                    if (powerUp.Modifier == Modifier.Add)
                    {
                        Attributes += powerUp.Attributes;
                        missingLife -= powerUp.Attributes.Life;
                        missingMana -= powerUp.Attributes.Mana;
                    }
                    else if (powerUp.Modifier == Modifier.Multiply)
                    {
                        Attributes *= powerUp.Attributes;
                    }

                    if (powerUp.Invincibility)
                        shieldActive_ = true;
                }

                // Check if it has any so called aspects
                if (powerUp.Target == PowerUpTarget.Weapon || powerUp.Target == PowerUpTarget.Both)
                {
                    EquippedWeapon.InvokePowerUp(powerUp);
                }
            }

            Attributes.Life = Attributes.MaxLife - missingLife;
            // The cap is needed when a power-up's Life bonus exceeds what was missing, which makes
            // the missing amount negative.
            Attributes.Life = Math.Min(Attributes.Life, Attributes.MaxLife);

            Attributes.Mana = Attributes.MaxMana - missingMana;
            Attributes.Mana = Math.Min(Attributes.Mana, Attributes.MaxMana);

            // make sure nothing is insane
            ValidateAttributes(Constants.MaxAttributes);
        }

        /// <summary>
        /// Keeps the hero inside the drawn area, inset by PlayerMargin on every side.
        /// </summary>
        protected override void CheckPosition()
        {
            // check the creatures position
            if (position_.X < GameState.DrawnArea.X + Playfield.PlayerMargin)
            {
                position_.X = GameState.DrawnArea.X + Playfield.PlayerMargin;
            }
            else if (position_.X > GameState.DrawnArea.Right - Playfield.PlayerMargin)
            {
                position_.X = GameState.DrawnArea.Right - Playfield.PlayerMargin;
            }

            if (position_.Y < GameState.DrawnArea.Y + Playfield.PlayerMargin)
            {
                position_.Y = GameState.DrawnArea.Y + Playfield.PlayerMargin;
            }
            else if (position_.Y > GameState.DrawnArea.Bottom - Playfield.PlayerMargin)
            {
                position_.Y = GameState.DrawnArea.Bottom - Playfield.PlayerMargin;
            }
        }

        public override void Die(Vector2 direction)
        {

            base.Die(direction);

        }

        public override void KilledCreature(CreatureBase creature)
        {
            base.KilledCreature(creature);

            // Score is counted only once a ScoreCounter is assigned. A boss kill credits every
            // player through KillForAll instead of this counter.
            if (ScoreCounter != null)
            {
                // add to score
                if (creature.IsBoss)
                {
                    // boss was killed, award all players with points
                    PlayerState.KillForAll(creature);
                }
                else
                {
                    // normal kill
                    ScoreCounter.AddKill(creature);
                }

                if (creature.Attributes.Experience > 0)
                    Playfield.TextDrawer.AddText(creature.Attributes.Experience.ToString(),
                                                creature.Position, new Vector3(0, -1, 1.5f), 300);
            }
        }

        // when special goes live...
        protected override void LaunchProjectiles(Animation a)
        {
            base.LaunchProjectiles(a);

            Animation.ShiftFrames(6, Constants.ShootingFrameShiftDuration);
        }

        public void FireSecondary()
        {
            // Both secondaries cost 10 mana and are placed only if the drain succeeds. Mage and
            // Priestess have no secondary here.
            if (Class == CharacterClass.Gunner)
            {
                // decrease size, duration and speed for gunner
                if(DrainMana(Constants.ManaCostExplosive))
                    BattleGear.PlaceExplosive(Position, this, 350, 250, 1000, true, 1);
            }
            else if (Class == CharacterClass.Rogue)
            {
                if (DrainMana(Constants.ManaCostSpikeTrap))
                    BattleGear.PlaceTrap(Position,this);
            }
        }

        public void Revive()
        {
            // Revives at 30% of MaxLife, truncated; MaxLife 250 gives 75. ScoreCounter must be
            // set.
            Attributes.Life = (int)(Attributes.MaxLife * Constants.HeroReviveLifePercentage);
            state_ = CreatureState.Idle;
            Manager.AddHero(this);
            ScoreCounter.HeroRevived();
            // Let all the Loot come to the player who was revived, thats nice!
            MagneticPowerUp.AddTargetCreature(this);
        }

        public override void SetupAnimation()
        {
            base.SetupAnimation();

            if (State == CreatureState.Attacking)
            {
                Vector2 v = TargetMovementVector;
                // Normalizing a zero vector gives NaN. The checks below ignore sideways in that case.
                v.Normalize();
                float alpha = Vector2.Dot(Orientation, v);

                // |dot| < 0.5 means aim and orientation differ by 60 to 120 degrees (for unit
                // vectors), which picks frames 4 and 5. Otherwise frames 0 to 3 are used.
                bool sideways = System.Math.Abs(alpha) < .5f;

                if (TargetMovementVector != Vector2.Zero && sideways)
                {
                    Animation.FrameCount = 2;
                    Animation.FrameOffset = 4;
                }
                else if (TargetMovementVector != Vector2.Zero && !sideways)
                {
                    Animation.FrameCount = 4;
                    Animation.FrameOffset = 0;
                }
            }
        }

        public override void TakeDamage(CreatureBase source, int amount, Vector2 direction)
        {
            // if last damage is too recent, reduce it to 40%
            if (damageCooldown_ > TimeSpan.Zero)
                amount = (int)(amount * Constants.DamageCooldownFactor);

            damageCooldown_ = TimeSpan.FromSeconds(Constants.DamageCooldownDuration);

            // vibrate a bit
            float f = amount * Constants.DamageVibrationFactor;

            // Rumble is half of the reduced damage and only applies to gamepad players.
            if (Player.XboxPlayerIndex != null)
                VibrationComponent.AddForce(f, f, (PlayerIndex)Player.XboxPlayerIndex);


            base.TakeDamage(source, amount, direction);

            // play a sound when receiving a certain amount of health
            if (Attributes.Life < Attributes.MaxLife * Constants.HealthWarningLowerThreshold && !LowHealthWarning)
            {
                PlaySound("lowhealth", position_);
                LowHealthWarning = true;
            }
        }
        
        /// <summary>
        /// An Upgrade pickup loads the level after the highest one of that name already held. Lower
        /// levels stay in the list and keep applying. When no next level exists, 750 points are
        /// awarded instead.
        /// </summary>
        public bool TakePowerUp(PowerUp powerUpSignature, bool playSound)
        {
            bool success = true;

            if (powerUpSignature.Type == PowerUpType.Upgrade)
            {
                // we search for the current level of that powerup
                // so we can load the next level
                int currentLevel = 0;
                foreach (var p in powerUps_)
                {
                    if (p.Name == powerUpSignature.Name)
                        currentLevel = Math.Max(currentLevel, (int)p.Level);
                }
                // increment
                currentLevel++;

                // get powerup
                PowerUp powerUp = PowerUpLoader.GetPowerUpByName(powerUpSignature.Name, currentLevel, Class.ToString(), EquippedWeapon.Name);
                
                // we might not find the next level, so its null
                if (powerUp != null)
                {
                    // add it to our list
                    powerUps_.Add(powerUp);
                    // float some text
                    Playfield.TextDrawer.AddText(powerUp.Name + " Up", Position, Vector3.Zero, 500);

                    if (playSound)
                        PlaySound("pickupB", position_);
                }
                else // max reached!
                {
                    // float some text
                    Playfield.TextDrawer.AddText("MAXED", Position + new Vector2(0, -10),  new Vector3(0, -1, 1), 500);

                    // award points
                    Playfield.TextDrawer.AddText(Constants.MaxedUpgradePoints.ToString(), Position + new Vector2(0, 10), new Vector3(0, 1, 1), 500);
                    ScoreCounter.AddScore(Constants.MaxedUpgradePoints);

                    success = true;

                    if (playSound)
                        PlaySound("pickupA", position_);
                }
            }
            else if (powerUpSignature.Type == PowerUpType.Booster) // booster slot
            {
                // This replaces any booster held but not yet activated.
                CurrentBooster = PowerUpLoader.GetPowerUpByName(powerUpSignature.Name, 1, Class.ToString(), EquippedWeapon.Name);
            }
            else if (powerUpSignature.Type == PowerUpType.Consumable || powerUpSignature.Type == PowerUpType.AutoBooster)
            {
                // load the powerup
                PowerUp powerUp = PowerUpLoader.GetPowerUpByName(powerUpSignature.Name, 1, Class.ToString(), EquippedWeapon.Name);

                // Instants are kept in the list and expire through Duration like boosters.
                powerUps_.Add(powerUp);

                if (powerUp.PowerBomb)
                {
                    Playfield.GameObjectManager.AddGenerator(new PowerBomb(this));
                }

                if (powerUp.NovaBomb)
                {
                    Playfield.GameObjectManager.AddGenerator(new NovaBomb(this));
                }

                if (powerUp.Starfire)
                {
                    BattleGear.LaunchStarfire();
                }
                if (powerUp.Galaxyfire)
                {
                    BattleGear.LaunchGalaxyfire();
                }

                if (powerUp.Points > 0)
                {
                    ScoreCounter.AddScore(powerUp.Points);
                    Playfield.TextDrawer.AddText(powerUp.Points.ToString(), Position, Vector3.Zero, 300);
                }
                if (!string.IsNullOrEmpty(powerUpSignature.Sound))
                {
                    PlaySound(powerUpSignature.Sound, position_);
                }
            }

            // This runs for every pickup type, including a booster that only fills the slot.
            CalculateStats();
            return success;
        }
    }
}
