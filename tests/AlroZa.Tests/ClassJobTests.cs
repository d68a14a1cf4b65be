/*
 * Tests hero classes, enemies, spawners, power-ups and the local lobby against the shared static
 * playfield. Each test calls Setup, either directly or through StartMatch. Setup installs Recorder
 * proxies as the sound and particle services and then calls GameFixture.SetupPlayfield. Input is
 * fed as single InputState frames built by Pad and passed to a controller's or the lobby's
 * HandleInput. Time then advances through Run, which updates the creature, game object and
 * power-up managers in that order. Assertions read creature state, manager contents and what the
 * Recorder captured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using ScreenManagement.Services;
using TorteNor;
using AlroZa.Creatures;
using AlroZa.Creatures.Controller;
using AlroZa.Creatures.Specials;
using AlroZa.Loader;
using AlroZa.Misc;
using AlroZa.ScreenComponents;
using AlroZa.Screens;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// Each class in a match (lobby, secondary, special, power-ups), played through a pad's
    /// InputState as GameplayScreen forwards it to the hero's controller.
    /// </summary>
    [Collection("Playfield")]
    public class ClassJobTests
    {
        #region Fixture

        /// <summary>
        /// Game clock shared by every Run call in one test. xUnit creates a new instance per test,
        /// so it starts at zero each time and grows by 16 ms per update.
        /// </summary>
        private TimeSpan time_;

        /// <summary>
        /// Answers every call with nothing and keeps the names of the particle systems started.
        /// </summary>
        public class Recorder : DispatchProxy
        {
            /// <summary>
            /// Static, so the sound proxy and the particle proxy both append to this one list;
            /// Setup clears it for every match.
            /// </summary>
            public static List<string> Particles = new List<string>();
            /// <summary>
            /// Counts StopLoop calls made on either proxy; Setup resets it to 0.
            /// </summary>
            public static int StoppedLoops;

            /// <summary>
            /// Every interface call on a proxy lands here. It records by method name only,
            /// whichever interface was called, and answers false for bool-returning methods and
            /// null for all others.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Only calls whose first argument is a string are recorded.
                if (targetMethod.Name == "AddParticles" && args[0] is string)
                {
                    Particles.Add((string)args[0]);
                }
                if (targetMethod.Name == "StopLoop")
                {
                    StoppedLoops++;
                }
                return targetMethod.ReturnType == typeof(bool) ? (object)false : null;
            }
        }

        /// <summary>
        /// Loads the data and wires the services the way AlroZaGame and GameplayScreen do.
        /// </summary>
        private static void Setup()
        {
            // Both services are Recorder proxies, so the tests run without real audio or particles
            // and can read back what was started.
            ISoundMaster sound = DispatchProxy.Create<ISoundMaster, Recorder>();
            IParticleMultiSystem particles = DispatchProxy.Create<IParticleMultiSystem, Recorder>();
            GameServiceContainer services = new GameServiceContainer();
            services.AddService(typeof(ISoundMaster), sound);
            services.AddService(typeof(IParticleMultiSystem), particles);
            // The same instances go into the container and into the static fields of the classes
            // that read them directly.
            BattleGear.Sound = MageControllerGamepad.Sound = sound;
            BattleGear.ParticleMultiSystem = particles;
            Special.GameServices = LocalLobbySlot.GameServices = services;
            // The counters are cleared before SetupPlayfield runs, so anything that call starts is
            // still recorded.
            Recorder.Particles.Clear();
            Recorder.StoppedLoops = 0;

            GameFixture.SetupPlayfield(sound, particles);
            // The viewport drawer sets it each frame; heroes are kept inside it.
            GameState.DrawnArea = Playfield.Boundary;
            // Both static neighbour lists are set to the creature manager's Creatures collection.
            GameObject.CreaturesAround = Special.CreaturesAround = Playfield.CreatureManager.Creatures;
        }

        /// <summary>
        /// A hero on pad One, set up as GameStarter does and placed as GameplayScreen does, with
        /// full mana (a hero starts low and regains it slowly).
        /// </summary>
        private static Hero StartMatch(CharacterClass heroClass)
        {
            // Setup runs first, so every match starts with fresh services and recorder counts.
            Setup();
            Player player = new Player { XboxPlayerIndex = PlayerIndex.One };
            // Hero creature ids are 1000 plus the class's enum value; for example, a class with
            // value 2 loads creature 1002.
            Hero hero = CreatureLoader.GetCreatureAsPlayer(1000 + (int)heroClass);
            // Mage and Priestess get their own gamepad controllers; every other class uses
            // StandardGamepadController.
            hero.Controller = heroClass == CharacterClass.Mage ? new MageControllerGamepad(hero)
                            : heroClass == CharacterClass.Priestess ? new PriestessControllerGamepad(hero)
                            : (ICreatureController)new StandardGamepadController(hero);
            hero.Class = heroClass;
            hero.ScoreCounter = new ScoreCounter("P1", heroClass.ToString());
            player.ControllingHero = hero;
            hero.Player = player;
            // Only slot 0 holds a player; the other three slots are null.
            PlayerState.Players = new[] { player, null, null, null };
            Playfield.PlacePlayers(PlayerState.Players);
            // Mana is filled after placement, so tests can measure spending against MaxMana; for
            // example, a 10-mana secondary leaves MaxMana - 10.
            hero.Attributes.Mana = hero.Attributes.MaxMana;
            return hero;
        }

        /// <summary>
        /// One input frame on pad One with the given buttons down (none were down before).
        /// </summary>
        private static InputState Pad(params Buttons[] buttons)
        {
            InputState input = new InputState();
            // Only pad index 0, PlayerIndex.One, is set, with both sticks and both triggers at
            // zero.
            input.CurrentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
            return input;
        }

        /// <summary>
        /// Runs the playfield for the given milliseconds in 16 ms updates.
        /// </summary>
        private void Run(int milliseconds)
        {
            // Steps are whole 16 ms frames, rounding up: Run(100) does 7 updates (112 ms),
            // Run(1000) does 63 (1008 ms), and Run(16) does exactly one.
            for (int t = 0; t < milliseconds; t += 16)
            {
                time_ += TimeSpan.FromMilliseconds(16);
                GameTime gameTime = new GameTime(time_, TimeSpan.FromMilliseconds(16));
                // The static clock is set before the managers update, so code reading
                // GameState.GameTime sees this frame's time.
                GameState.GameTime = gameTime;
                Playfield.CreatureManager.Update(gameTime);
                Playfield.GameObjectManager.Update(gameTime);
                Playfield.PowerUpManager.Update(gameTime);
            }
        }

        #endregion

        /// <summary>
        /// X starts the Gunner's special. About one second later the frenzy controller and another
        /// weapon are in place, and over a fifth of the mana is gone.
        /// </summary>
        [Fact]
        public void GunnerFrenzyTakesOverTheHeroThenGivesItBack()
        {
            Hero hero = StartMatch(CharacterClass.Gunner);
            ICreatureController padController = hero.Controller;
            Weapon gun = hero.EquippedWeapon;

            hero.Controller.HandleInput(Pad(Buttons.X));
            Run(1000);

            Assert.IsType<FrenzyController>(hero.Controller);
            Assert.NotSame(gun, hero.EquippedWeapon);
            Assert.Contains(hero.PowerUps, p => p.Name == "Frenzy");
            Assert.True(hero.Attributes.Mana < hero.Attributes.MaxMana * 0.8f);

            // After the frenzy's full duration the very same controller and weapon instances must
            // be back, which is why they were captured before the press.
            Run((int)Constants.FrenzyDuration.TotalMilliseconds);
            Assert.Same(padController, hero.Controller);
            Assert.Same(gun, hero.EquippedWeapon);
        }

        /// <summary>
        /// The hero is pinned in one corner by MovementBlocked while the frenzy center is pushed
        /// past the opposite one. A single Update must still return and leave a non-zero movement
        /// vector.
        /// </summary>
        [Fact]
        public async Task FrenzyFindsADestinationWhenItsCenterIsDrivenFarAway()
        {
            Hero hero = StartMatch(CharacterClass.Gunner);
            hero.Controller.HandleInput(Pad(Buttons.X));
            Run(1000);
            FrenzyController frenzy = Assert.IsType<FrenzyController>(hero.Controller);

            // The hero stays in one corner while the stick drives the center to the other.
            hero.Position = new Vector2(Playfield.PlayerMargin, Playfield.PlayerMargin);
            frenzy.ChangePosition(Playfield.Width, -Playfield.Height);
            hero.MovementBlocked = true;
            GameTime gameTime = new GameTime(time_, TimeSpan.FromMilliseconds(16));
            // Update runs on a worker task with a 10 s limit. If it never returns, WaitAsync
            // throws TimeoutException and the test fails instead of hanging the run.
            await Task.Run(() => frenzy.Update(gameTime)).WaitAsync(TimeSpan.FromSeconds(10));
            Assert.NotEqual(Vector2.Zero, hero.TargetMovementVector);
        }

        /// <summary>
        /// Each row gives the class value, the expected minion creature id, its lifetime in ms and
        /// its controller type.
        /// </summary>
        [Theory]
        [InlineData(1, 1011, 7000, typeof(DecoyController))]
        [InlineData(2, 1012, 30000, typeof(MageTowerController))]
        public void MinionStandsUntilItsLifeTimeEnds(int heroClass, int creatureId, int lifeTime, Type controller)
        {
            Hero hero = StartMatch((CharacterClass)heroClass);
            hero.Controller.HandleInput(Pad(Buttons.X));
            Run(1000);

            Creature minion = hero.Minion;
            Assert.Equal(creatureId, minion.Id);
            Assert.Equal(Team.Heroes, minion.Team);
            Assert.IsType(controller, minion.Controller);
            Vector2 placed = minion.Position;

            // With 1008 ms already run and a lifetime of 7000, Run(5000) adds 5008 ms, about 6 s
            // in all. That is short of the lifetime, so the minion must still be active and
            // unmoved.
            Run(lifeTime - 2000);
            Assert.True(minion.Active);
            Assert.Equal(placed, minion.Position);

            // Another 2000 ms takes it about 1 s past its lifetime. By then it is inactive,
            // removed from the creature manager and unlinked from the hero.
            Run(2000);
            Assert.False(minion.Active);
            Assert.DoesNotContain(minion, Playfield.CreatureManager.Creatures);
            Assert.Null(hero.Minion);
        }

        [Fact]
        public void PriestessHealsAndShieldsHeroesAround()
        {
            Hero hero = StartMatch(CharacterClass.Priestess);
            // Damage comes first and is checked below, so a full life after the special shows that
            // a heal took place.
            hero.TakeDamage(null, 600, Vector2.Zero);
            Assert.True(hero.Attributes.Life < hero.Attributes.MaxLife);

            hero.Controller.HandleInput(Pad(Buttons.X));
            Run(1000);

            Assert.Equal(hero.Attributes.MaxLife, hero.Attributes.Life);
            Assert.Contains(hero.PowerUps, p => p.Name == "Shield");
            Assert.Contains("healingAura", Recorder.Particles);
        }

        [Fact]
        public void SecondariesSpendManaAndPlaceTheirGear()
        {
            // Gunner bomb and Rogue spike trap: 10 mana each, placed where the hero stands.
            foreach (var (heroClass, gear) in new[] { (CharacterClass.Gunner, typeof(Explosive)), (CharacterClass.Rogue, typeof(SpikeTrap)) })
            {
                // Each pair starts a fresh match, so the mana and game objects checked come only
                // from this hero's A press.
                Hero hero = StartMatch(heroClass);
                hero.Controller.HandleInput(Pad(Buttons.A));
                // The cost is taken inside HandleInput itself, before any update runs.
                Assert.Equal(hero.Attributes.MaxMana - 10, hero.Attributes.Mana);
                // Exactly one active object of that exact type must sit on the hero's position;
                // subclasses don't match because types are compared with ==.
                Assert.Single(Playfield.GameObjectManager.ActiveGameObjects, o => o.GetType() == gear && o.Position == hero.Position);
            }

            // Priestess nova, and a second one 75 ms later.
            Hero priestess = StartMatch(CharacterClass.Priestess);
            priestess.Controller.HandleInput(Pad(Buttons.A));
            // Run(100) covers 112 ms, enough to reach the second nova at 75 ms.
            Run(100);
            Assert.Equal(2, Playfield.GameObjectManager.ActiveGameObjects.Count(o => o is Nova));

            // Mage inferno: flames while A is held, draining more mana than regenerates.
            Hero mage = StartMatch(CharacterClass.Mage);
            // A is held for 30 frames, 480 ms in all, with one update after each press.
            for (int frame = 0; frame < 30; frame++)
            {
                mage.Controller.HandleInput(Pad(Buttons.A));
                Run(16);
            }
            Assert.True(mage.Attributes.Mana < mage.Attributes.MaxMana);
            Assert.Contains("flamethrowerSystem", Recorder.Particles);
            // Cleared so the one frame without A can be checked to start no particle system.
            Recorder.Particles.Clear();
            mage.Controller.HandleInput(Pad());
            Run(16);
            Assert.Empty(Recorder.Particles);
        }

        [Fact]
        public void AMageKilledWhileFlamingStopsTheFlameSound()
        {
            Hero mage = StartMatch(CharacterClass.Mage);
            // Five frames with A held start the flame loop, and no StopLoop call has been made
            // yet.
            for (int frame = 0; frame < 5; frame++)
            {
                mage.Controller.HandleInput(Pad(Buttons.A));
                Run(16);
            }
            Assert.Equal(0, Recorder.StoppedLoops);

            // GameplayScreen hands the input on to a dead hero's controller too.
            mage.Kill();
            // 112 ms of updates take the killed mage to the Dead state.
            Run(100);
            Assert.Equal(CreatureState.Dead, mage.State);
            mage.Controller.HandleInput(Pad(Buttons.A));
            // The A press on the dead hero must stop the loop exactly once.
            Assert.Equal(1, Recorder.StoppedLoops);
        }

        [Fact]
        public void KillEndsAShieldedCreature()
        {
            Setup();
            // No hero is needed here, so only Setup runs before creature 1 is created as a zombie
            // at a fixed spot.
            Creature zombie = Playfield.CreatureManager.CreateCreature(1, Team.Zombies, 1, 1, 1, new Vector2(1000, 700));
            zombie.ShieldActive = true;
            // With the shield on, 150 damage leaves life full.
            zombie.TakeDamage(null, 150, Vector2.Zero);
            Assert.Equal(zombie.Attributes.MaxLife, zombie.Attributes.Life);

            // Kill ends the creature despite the shield, moving it to Dying.
            zombie.Kill();
            Assert.Equal(CreatureState.Dying, zombie.State);
        }

        [Fact]
        public void EnemiesFindNoTargetWhenNoHeroLivesAndTheFirstSlotIsEmpty()
        {
            Hero hero = StartMatch(CharacterClass.Gunner);
            Creature zombie = Playfield.CreatureManager.CreateCreature(1, Team.Zombies, 1, 1, 1, hero.Position + new Vector2(300, 0));
            Player[] players = PlayerState.Players;
            // PlayerState.Players is static, so the finally block restores the match's array and
            // later tests don't see the altered slots.
            try
            {
                // Slot 0 is empty and the only hero, in slot 1, has no life; the selector must
                // return null rather than pick either.
                PlayerState.Players = new[] { null, hero.Player, null, null };
                hero.Attributes.Life = 0;
                Assert.Null(new PlayerTargetSelector().SelectTarget(zombie));
            }
            finally
            {
                PlayerState.Players = players;
            }
        }

        [Fact]
        public void OverlordTurnsAtItsBaseSpeedAfterItsBoostsEnd()
        {
            Setup();
            Creature overlord = Playfield.CreatureManager.CreateCreature(50, Team.Zombies, 1, 1, 1, new Vector2(1000, 700));
            // The cast throws if creature 50 is given any controller other than
            // UndeadOverlordController.
            UndeadOverlordController controller = (UndeadOverlordController)overlord.Controller;
            float turningSpeed = overlord.Attributes.TurningSpeed;

            // A charge sets the turning speed outright while the close combat boost is on.
            controller.StartCloseCombatBoost();
            // The boosts start and stop in nested order; once both are off, the turning speed read
            // before them must be back.
            controller.StartSpeedBoost();
            controller.StopSpeedBoost();
            controller.StopCloseCombatBoost();
            Assert.Equal(turningSpeed, overlord.Attributes.TurningSpeed);
        }

        [Fact]
        public void SpawnedCreaturesGetLifeByPlayerCountAndTheirOwnDamage()
        {
            Setup();
            SetSpawner spawner = new SetSpawner(new List<int> { 1 }, 1000);
            Playfield.CreatureManager.AddSpawner(spawner);
            ((ICreatureSpawner)spawner).SetNumberOfPlayers(2);
            spawner.TriggerSpawn();

            Creature template = CreatureLoader.GetCreature(1);
            Creature spawned = (Creature)Assert.Single(Playfield.CreatureManager.TeamMembers[Team.Zombies]);
            Assert.Equal(template.EquippedWeapon.BaseDamage, spawned.EquippedWeapon.BaseDamage);
            // Life scales with the player count (2 × the template's MaxLife), while weapon damage
            // stays the template's.
            Assert.Equal(2 * template.Attributes.MaxLife, spawned.Attributes.MaxLife);

            // A creature without an animation gets one.
            spawned.Animation = null;
            spawned.SetupAnimation();
            Assert.NotNull(spawned.Animation);
        }

        [Fact]
        public void BlockingGearIsFoundWhereTheCreatureWouldMove()
        {
            Hero hero = StartMatch(CharacterClass.Gunner);
            Vector2 place = hero.Position + new Vector2(200, 0);
            // A blocking 40×40 box centered 200 px to the hero's right.
            Projectile stone = new Projectile { IsBlocking = true, BoundingBox = new Rectangle((int)place.X - 20, (int)place.Y - 20, 40, 40) };
            Playfield.GameObjectManager.AddObject(stone, place);

            Assert.Same(stone, Playfield.GameObjectManager.GetCollidingGameObject(hero, stone.Position));
            // The hero's own position overlaps nothing, so the lookup there returns null.
            Assert.Null(Playfield.GameObjectManager.GetCollidingGameObject(hero, hero.Position));
        }

        [Fact]
        public void PowerUpDroppedBySackGoblinIsPickedUpAfterOneSecond()
        {
            Hero hero = StartMatch(CharacterClass.Rogue);
            // Creature 8 is placed 10 px from the hero, so its drop lands within the hero's reach.
            Creature goblin = Playfield.CreatureManager.CreateCreature(8, Team.Zombies, 1, 1, 1, hero.Position + new Vector2(10, 0));
            int powerUpsBefore = hero.PowerUps.Count;

            goblin.Kill();
            // After 512 ms the drop exists, but the hero's power-ups are unchanged.
            Run(500);
            PowerUp drop = (PowerUp)Assert.Single(Playfield.PowerUpManager.ActiveGameObjects);
            Assert.Equal(powerUpsBefore, hero.PowerUps.Count);

            // 704 ms more, 1216 ms in all, passes one second; the drop has left the manager and
            // its name is among the hero's power-ups.
            Run(700);
            Assert.Empty(Playfield.PowerUpManager.ActiveGameObjects);
            Assert.Contains(hero.PowerUps, p => p.Name == drop.Name);
        }

        [Fact]
        public void PadJoinsTheLobbyChangesClassAndGetsReady()
        {
            Setup();
            // Slot 0 is a keyboard player on pad Four, so pad One is free and its Start press
            // should fill slot 1.
            PlayerState.Players[0] = new Player { IsUsingKeyboard = true, XboxPlayerIndex = PlayerIndex.Four };
            LocalLobby lobby = new LocalLobby("Classic Mode");
            // The lobby's private slot array is read by reflection and filled with four new slots
            // tied to this lobby.
            LocalLobbySlot[] slots = (LocalLobbySlot[])typeof(LocalLobby).GetField("lobbySlots_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lobby);
            for (int i = 0; i < 4; i++)
            {
                slots[i] = new LocalLobbySlot(i, Vector2.Zero, lobby);
            }
            try
            {
                // Start on pad One joins the first free slot; the right d-pad picks the next class.
                lobby.HandleInput(Pad(Buttons.Start));
                Player guest = PlayerState.Players[1];
                Assert.Equal(PlayerIndex.One, guest.XboxPlayerIndex);
                Assert.False(guest.IsUsingKeyboard);
                Assert.True(slots[1].Active);

                lobby.HandleInput(Pad(Buttons.DPadRight));
                Assert.Equal(CharacterClass.Rogue, slots[1].SelectedClass);

                // A readies the class, which the other slots then can't take; B un-readies it.
                lobby.HandleInput(Pad(Buttons.A));
                // One update with 0.6 s elapsed comes between the A press and the Ready check.
                slots[1].Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.6)));
                Assert.True(slots[1].Ready);
                Assert.DoesNotContain(CharacterClass.Rogue, lobby.AvailableClasses);

                lobby.HandleInput(Pad(Buttons.B));
                Assert.False(slots[1].Ready);
                Assert.Contains(CharacterClass.Rogue, lobby.AvailableClasses);
            }
            finally
            {
                // Both lobby players are removed, so the static slots are empty for later tests.
                PlayerState.Players[0] = PlayerState.Players[1] = null;
            }
        }
    }
}
