/*
 * Keeps the list of live creatures and a per-team index, creates pooled creatures from loaded
 * templates, and draws them through a flash shader. Each Update runs the spawners, the pool and
 * the heroes, then drops every inactive creature from both the list and its team list. Heroes come
 * in through AddHero, outside the pool, and are updated here from PlayerState.ActiveHeroes. Reset
 * creates the Heroes and Zombies lists that indexed team lookups expect. Load must run before
 * Draw, so that the sprite sheets, textures and shader exist.
 */
using System;
using System.Collections.Generic;
using TorteNor;
using AlroZa.Creatures;
using AlroZa.Creatures.Controller;
using AlroZa.Loader;
using MiroDor.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
using SpriteSheetRuntime;

namespace AlroZa.ScreenComponents
{
    class CreatureManager : ScreenComponent
    {
        public GameObjectPool<Creature> CreaturePool { get; set; }
        /// <summary>
        /// Returns the live list itself, so callers see later additions and removals.
        /// </summary>
        public List<CreatureBase> Creatures { get { return creatures_; } }
        public Dictionary<Team, List<CreatureBase>> TeamMembers { get { return teamMembers_; } }
        public Creature CurrentBoss { get { return currentBoss_; } }

        /// <summary>
        /// Keyed by AnimationProfile.SpriteSheet. Load fills only "creatures", "creaturesXL" and
        /// "sp_undead_overlord", so a profile naming any other sheet makes the indexer throw
        /// KeyNotFoundException when the creature is drawn.
        /// </summary>
        private Dictionary<string, SpriteSheet> creatureSpriteSheets_ = new Dictionary<string,SpriteSheet>();
        private Texture2D boundingBox_;
        private Texture2D hitBox_;
        private Texture2D damageSphereTexture_;
        private Texture2D buttonX_;
        private Texture2D space_;
        private SpriteSheet playerCircleSpriteSheet_;
        private Effect flashEffect_;
        private SpriteFont font_;
        
        private List<CreatureBase> creatures_ = new List<CreatureBase>();
        /// <summary>
        /// A creature added through CreateCreature or AddHero sits both in creatures_ and in the
        /// list for its Team. Update removes it from both once it is inactive.
        /// </summary>
        private Dictionary<Team, List<CreatureBase>> teamMembers_ = new Dictionary<Team, List<CreatureBase>>();
        private List<ICreatureSpawner> spawners_ = new List<ICreatureSpawner>(); 
        /// <summary>
        /// Holds the most recently created boss. Reset clears it, and so does any boss leaving its
        /// team list.
        /// </summary>
        protected Creature currentBoss_;

        public bool DebugCreatures = false;
        /// <summary>
        /// Set on each Update and read by DrawCreature to blink the special-ready prompt.
        /// </summary>
        private bool buttonBlink_;

        public CreatureManager(GameObjectPool<Creature> creaturePool)
        {
            CreaturePool = creaturePool;
        }

        /// <summary>
        /// Both team lists are recreated so that lookups by Team.Heroes or Team.Zombies find a list
        /// after a reset.
        /// </summary>
        public void Reset()
        {
            // Pooled creatures go back to the pool first, then the lists that referenced them are
            // emptied.
            CreaturePool.FreeAll();
            creatures_.Clear();
            spawners_.Clear();
            currentBoss_ = null;

            teamMembers_.Clear();
            teamMembers_.Add(Team.Heroes, new List<CreatureBase>());
            teamMembers_.Add(Team.Zombies, new List<CreatureBase>());
        }

        protected override void Load()
        {
            boundingBox_ = Parent.ContentManager.Load<Texture2D>("Graphics/Spritesheets/boundingBox");
            hitBox_ = Parent.ContentManager.Load<Texture2D>("Graphics/Spritesheets/hitBox");
            damageSphereTexture_ = Parent.ContentManager.Load<Texture2D>("Graphics/Spritesheets/damageSphere");
            space_ = Parent.ContentManager.Load<Texture2D>("Graphics/Spritesheets/space");
            buttonX_ = Parent.ContentManager.Load<Texture2D>("Graphics/Buttons/xboxControllerButtonX");
            playerCircleSpriteSheet_ = Parent.ContentManager.Load<SpriteSheet>("Graphics/Spritesheets/playerCircles");

            creatureSpriteSheets_["creatures"] = Parent.ContentManager.Load<SpriteSheet>("Graphics/Spritesheets/creatures");
            creatureSpriteSheets_["creaturesXL"] = Parent.ContentManager.Load<SpriteSheet>("Graphics/Spritesheets/creaturesXL");
            creatureSpriteSheets_["sp_undead_overlord"] = Parent.ContentManager.Load<SpriteSheet>("Graphics/Spritesheets/sp_undead_overlord");

            font_ = Parent.ContentManager.Load<SpriteFont>("Fonts/Font12");

            flashEffect_ = Parent.ContentManager.Load<Effect>("Shader/SpriteFlash");
        }

        public override void Update(GameTime gameTime)
        {
            // Creature Spawner
            foreach (ICreatureSpawner spawner in spawners_)
            {
                spawner.Update(gameTime);
            }

            CreaturePool.Update(gameTime);

            // Heroes join through AddHero rather than the pool, so they get their own update pass
            // here.
            UpdateHeroes(gameTime);

            // Tenths of a second, truncated, decide the blink. At 1.23 s the count is 12, which is
            // even, so the prompt shows; at 1.35 s it is 13 and the prompt hides, giving a 0.1 s
            // toggle.
            buttonBlink_ = ((int)(gameTime.TotalGameTime.TotalSeconds * 10) % 2) == 0;

            // Remove all dead and inactive creatures
            List<Creature> removeList = new List<Creature>();
            // Copying first lets the loop below remove from creatures_ without changing the list
            // it walks, which List enumeration would reject with an exception.
            foreach (Creature c in creatures_)
            {
                removeList.Add(c);
            }

            foreach (Creature c in removeList)
            {
                if (!c.Active)
                {
                    creatures_.Remove(c);
                    // Removing from the team list also clears CurrentBoss when the creature is a
                    // boss.
                    RemoveFromTeamMemberList(c);
                }
            }
        }

        private void UpdateHeroes(GameTime gameTime)
        {
            // Takes a snapshot of the active heroes, so a hero Update that changes
            // PlayerState.ActiveHeroes does not disturb the loop.
            List<Creature> heroes = new List<Creature>();

            foreach (Creature hero in PlayerState.ActiveHeroes)
            {
                heroes.Add(hero);
            }

            foreach (Creature hero in heroes)
            {
                if (hero.Active)
                {
                    hero.Update(gameTime);
                }
            }
        }


        public override void Draw()
        {
            List<Creature> playerCircles = new List<Creature>();
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;


            // Draw order
            for (int i = 0; i <= 5; i++)
            {
                // Six passes, for draw orders 0 to 5, each walk the whole list. A creature is
                // drawn in the pass matching its current draw order, so higher orders land on top.
                // A creature whose order is outside 0 to 5, or that is not a Creature, is never
                // drawn.
                foreach (CreatureBase c in creatures_)
                {
                    var creature = c as Creature;
                    if (creature != null)
                    {
                        if (creature.AnimationProfile.CurrentDrawOrder == i)
                        {
                            if (!creature.IsOffPlayfield)
                            {
                                DrawCreature(creature);
                            }
                        }
                    }
                }
            }
        }

        private void DrawCreature(Creature c)
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

            // Turns Orientation into a rotation angle. Facing (0, 1) gives 0, and facing (1, 0)
            // gives atan2(-1, 0), which is -π/2.
            float angle = (float)Math.Atan2(-c.Orientation.X, c.Orientation.Y);

            // Draw Creature
            Rectangle sourceRect = creatureSpriteSheets_[c.AnimationProfile.SpriteSheet].SourceRectangle(c.AnimationProfile.SpriteName + c.Animation.CurrentFrame.ToString());
            Rectangle destRect = new Rectangle();
            // The destination keeps the source frame's size and sits at Position; the profile's
            // Center, used as origin below, is the point the frame is placed and rotated about.
            destRect = new Rectangle((int)c.Position.X, (int)c.Position.Y, sourceRect.Width, sourceRect.Height);

            // Pass in percentage to shader
            flashEffect_.Parameters["Percentage"].SetValue((float)c.FlashPercentage);
            // Each creature gets its own batch, so the Percentage set just before applies to that
            // creature's sprites.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, flashEffect_);

            if (c.Team == Team.Heroes)
            {
                // The circle is drawn before the body in this deferred batch, so the body covers
                // it.
                DrawPlayerCircle(c, spriteBatch);
            }

            spriteBatch.Draw(creatureSpriteSheets_[c.AnimationProfile.SpriteSheet].Texture, destRect, sourceRect, c.ColorTint, angle, c.AnimationProfile.Center, SpriteEffects.None, 0f);

            // The prompt needs all three: the special is ready, the blink phase is on, and a
            // Player is attached. Keyboard players see the Space icon at 0.25 scale and gamepad
            // players the X button at 0.4, both centred 40 px above the creature.
            if (c.SpecialReadyFlag && buttonBlink_ && c.Player != null)
            {
                Color color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
                float scale = 0.4f;
                Vector2 origin = new Vector2(buttonX_.Width / 2, buttonX_.Height / 2);
                Vector2 originKeyboard = new Vector2(space_.Width / 2, space_.Height / 2);

                if (c.Player.IsUsingKeyboard)
                {
                    spriteBatch.Draw(space_, new Vector2(c.Position.X, c.Position.Y - 40), null, color, 0f, originKeyboard, 0.25f, SpriteEffects.None, 0f);
                }
                else
                {
                    spriteBatch.Draw(buttonX_, new Vector2(c.Position.X, c.Position.Y - 40), null, color, 0f, origin, scale, SpriteEffects.None, 0f);
                }
            }

            if (DebugCreatures)
            {
                destRect = DrawCreatureDebuggingInformation(c, destRect);
            }

            spriteBatch.End();
        }

        private void DrawPlayerCircle(Creature c, SpriteBatch spriteBatch)
        {
            Hero hero = c as Hero;

            if (hero != null)
            {
                // The circle frame is looked up by the player's IngamePlayerIndex.
                Rectangle circleSourceRect = playerCircleSpriteSheet_.SourceRectangle(hero.Player.IngamePlayerIndex);

                // Flash grows the circle: each side is the source size minus 50, plus 50 times
                // FlashPercentage. A 150 px frame is drawn at 100 px when not flashing and at 125
                // px at a flash of 0.5.
                int flash = (int)(50 * c.FlashPercentage);

                Rectangle circleDestRect = new Rectangle((int)c.Position.X, (int)c.Position.Y, circleSourceRect.Width - 50 + flash, circleSourceRect.Height - 50 + flash);
                Vector2 circleOrigin = new Vector2(75, 75);

                spriteBatch.Draw(playerCircleSpriteSheet_.Texture, circleDestRect, circleSourceRect, Color.White, 0f, circleOrigin, SpriteEffects.None, 1f);
            }
        }

        private Rectangle DrawCreatureDebuggingInformation(Creature c, Rectangle destRect)
        {
            SpriteBatch spriteBatch = Parent.ScreenManager.SpriteBatch;

            // The frame number is padded to two digits, so 7 becomes "07".
            string frameText = c.Animation.CurrentFrame.ToString("00");
            spriteBatch.DrawString(font_, frameText, c.Position, Color.Cyan);

            DrawCenteredText(font_, "X", (int)c.Position.X, (int)c.Position.Y, Color.Magenta);
            DrawCenteredText(font_, c.State.ToString(), (int)c.Position.X, (int)c.Position.Y + 15, Color.Magenta);
           

            spriteBatch.Draw(boundingBox_, c.BoundingBox, Color.Cyan);
            spriteBatch.Draw(hitBox_, c.HitBox, Color.Lime);

            if (c.EquippedWeapon != null)
            {
                int radius = c.EquippedWeapon.DamageSphere.Radius;
                Vector2 pos = c.GetWeaponImpactPosition();
                // A square with sides of twice the radius, centred on the impact point. Radius 20
                // at (100, 200) gives the rectangle (80, 180, 40, 40).
                destRect = new Rectangle((int)pos.X - radius, (int)pos.Y - radius, radius * 2, radius * 2);

                spriteBatch.Draw(damageSphereTexture_, destRect, Color.White);
            }

            return destRect;
        }

        public Creature CreateCreature(int id, Team team, int level, float hpMultiplier, float damageMultiplier, Vector2 position)
        {
            // Returns null when the pool has no free creature, so callers must check the result.
            Creature c = CreaturePool.GetFreeObject();

            if (c == null)
            {
                return null;
            }

            // The pooled object takes on the template for id from CreatureLoader; position,
            // manager and team are then set per spawn.
            c.CloneFrom(CreatureLoader.GetCreature(id));

            c.Position = position;
            c.Manager = this;
            c.Team = team;

            // Life and experience scale by level times hpMultiplier, in both attribute sets. Level
            // 3 with 1.5 turns a MaxLife of 100 into 450, and experience is truncated to int.
            c.BaseAttributes.MaxLife *= level * hpMultiplier;
            c.BaseAttributes.Life *= level * hpMultiplier;

            c.Attributes.MaxLife *= level * hpMultiplier;
            c.Attributes.Life *= level * hpMultiplier;

            c.Attributes.Experience = (int)(c.Attributes.Experience * level * hpMultiplier);

            if (c.Controller != null)
            {
                c.Controller.Initialize(GameState.GameTime);
            }

            if (c.EquippedWeapon != null)
            {
                // Damage scales by damageMultiplier alone and is truncated to short, so 10 times
                // 1.25 gives 12. The damage sphere is then set to the new value.
                c.EquippedWeapon.BaseDamage = (short)(c.EquippedWeapon.BaseDamage * damageMultiplier);
                c.EquippedWeapon.DamageSphere.Damage = c.EquippedWeapon.BaseDamage;
            }

            if (c.IsBoss)
            {
                // Only one boss is tracked, and a later boss replaces this reference.
                currentBoss_ = c;
            }

            creatures_.Add(c);
            AddToTeamMemberList(c);

            
            // Each level darkens all three colour channels by 5% per level. Level 4 gives 0.8, and
            // level 20 gives 0, which is black.
            if (level > 1)
            {
                float tint_factor = level * 0.05f;
                c.ColorTint = new Color((1f - tint_factor), (1f - tint_factor), (1f - tint_factor), 1f);
            }
            
            // Spawn runs last, after the creature is scaled and registered in both lists.
            c.Spawn();
            return c;
        }

        private Creature CreateDummy(Creature toClone)
        {
            // Builds a pooled creature field by field from toClone rather than from a loader
            // template. The Zombies team set first is overwritten by toClone's team. Drops are
            // appended to the pooled object's Drops, and SetController is then called with
            // toClone's default controller type.
            Creature c = CreaturePool.GetFreeObject();
            c.BaseAttributes = toClone.BaseAttributes;
            c.Attributes = c.BaseAttributes.Clone();
            c.BoundingBox = toClone.BoundingBox;

            c.Controller = new DirectMeleeController(c);
            c.Controller.TargetSelector = new NearestTargetSelector(teamMembers_[Team.Heroes]);
            c.EquippedWeapon = new Weapon();
            c.EquippedWeapon.DamageSphere = new DamageSphere();

            c.Manager = this;
            c.Team = Team.Zombies;

            c.ColorTint = toClone.ColorTint;

            c.Team = toClone.Team;
            c.Id = toClone.Id;
            c.Name = toClone.Name;


            c.Orientation = toClone.Orientation;

            c.SoundSet = toClone.SoundSet;
            c.AnimationProfile = toClone.AnimationProfile;
            c.AttackPattern = toClone.AttackPattern;
            c.EffectProfile = toClone.EffectProfile;

            if (toClone.EquippedWeapon != null)
            {
                // When toClone carries a weapon, a new copy owned by c replaces the blank one
                // above, and both offsets come from toClone.
                c.EquippedWeapon = new Weapon(toClone.EquippedWeapon);
                c.EquippedWeapon.Owner = c;
                c.WeaponOffset = toClone.WeaponOffset;
                c.EquippedWeapon.PositionOffset = toClone.WeaponOffset;
            }
            c.DefaultControllerType = toClone.DefaultControllerType;

            foreach (int dropId in toClone.Drops)
            {
                c.Drops.Add(dropId);
            }

            c.SetController(c.DefaultControllerType);

            ((ILightSource)c).Color = ((ILightSource)toClone).Color;
            ((ILightSource)c).Radius = ((ILightSource)toClone).Radius;
            ((ILightSource)c).MaxRadius = ((ILightSource)toClone).MaxRadius;
           
            return c;
        }

        /// <summary>
        /// Heroes are not taken from the pool. They join creatures_ and the Heroes team directly.
        /// </summary>
        public void AddHero(Hero hero)
        {
            hero.Manager = this;
            hero.Team = Team.Heroes;
            // Marked active here because Update removes any inactive creature from both lists.
            hero.Active = true;

            creatures_.Add(hero);

            hero.Spawn();
            AddToTeamMemberList(hero);
        }

        private void AddToTeamMemberList(Creature c)
        {
            // Teams other than the two Reset creates get their list on first use.
            if (!teamMembers_.ContainsKey(c.Team))
            {
                teamMembers_.Add(c.Team, new List<CreatureBase>());
            }

            teamMembers_[c.Team].Add(c);
        }

        private void RemoveFromTeamMemberList(Creature c)
        {
            // The TeamMembers indexer throws KeyNotFoundException when the team has no list.
            List<CreatureBase> removeList = TeamMembers[c.Team];

            if (c.IsBoss)
            {
                currentBoss_ = null;
            }

            if (removeList != null)
            {
                removeList.Remove(c);
            }        
        }

        public void AddSpawner(ICreatureSpawner spawner)
        {
            // A spawner already in the list is ignored. A new one has this manager set on it
            // before it is added.
            if (!spawners_.Contains(spawner))
            {
                spawner.CreatureManager = this;
                spawners_.Add(spawner);
            }
        }

        public void ForceAllAttack()
        {
            foreach (CreatureBase c in creatures_)
            {
                var creature = c as Creature;
                if (creature != null)
                {
                    creature.Attack();
                }
            }
        }
    }
}
