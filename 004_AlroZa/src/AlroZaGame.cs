/*
 * Sets up the game's shared services and static hooks in the constructor, then follows the XNA
 * lifecycle. Initialize runs the data loaders and storage setup, LoadContent gives the screen
 * manager its content and device and builds the particle systems, and BeginRun starts the screen
 * sequence. StartUp first shows a logo screen whose callback re-enters StartUp without the logo;
 * that second pass installs the background and splash screens. Pressing start on the splash
 * creates the first player and opens the main menu, and cancelling the main menu goes back to the
 * splash. Each frame, Update runs the screen manager, sound, vibration and storage, and loads
 * hiscores and settings once the shared save device is ready.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using AlroZa.Creatures;
using AlroZa.Creatures.Specials;
using AlroZa.Generators;
using AlroZa.Loader;
using AlroZa.Misc;
using AlroZa.Screens;
using AlroZa.Screens.Menus;
using AlroZa.Sound;
using MiroDor;
using MiroDor.Graphics;
using MiroDor.Storage;
using ScreenManagement;
using ScreenManagement.Services;
using TorteNor;
using AlroZa.ScreenComponents;
using ParticleEngine;
using AlroZa.Creatures.Controller;

namespace AlroZa
{
    public class AlroZaGame : Game
    {
        GraphicsDeviceManager graphics_;
        ScreenManager screenManager_;
        SplashScreen splashScreen_;
        SoundMaster soundMaster_;

        /// <summary>
        /// Created when the field is initialised so the constructor can hand the same instance to
        /// GameObject and BattleGear before any content exists; its systems are only filled in by
        /// InitializeParticleMultiSystem during LoadContent.
        /// </summary>
        ParticleMultiSystem particleMultiSystem_ = new ParticleMultiSystem();

        /// <summary>
        /// Guards the one-time load of hiscores, settings and game modes in Update; it stays false
        /// until the shared save device reports ready.
        /// </summary>
        bool gameDataLoaded_;

        public AlroZaGame()
        {
            // The root directory must be set before any Content.Load call, because every asset
            // path in this class is relative to it.
            Content.RootDirectory = "Content";

            graphics_ = new GraphicsDeviceManager(this);

            // The preferred back buffer size is set before the manager is passed to
            // Resolution.Init.
            graphics_.PreferredBackBufferWidth = 1280;
            graphics_.PreferredBackBufferHeight = 720;

            Services.AddService(typeof(ContentManager), Content);
            
            Resolution.Init(ref graphics_);

            // One SoundMaster, the particle multi-system and the Services container are pushed
            // into static members of many types here, ahead of creating any screen, so menus,
            // creatures and loaders find them already set when they first run.
            soundMaster_ = new SoundMaster();
            Services.AddService(typeof(ISoundMaster), soundMaster_);
            OptionsMenuScreen.Sound = soundMaster_;
            GameObject.Sound = soundMaster_;
            GameObject.ParticleMultiSystem = particleMultiSystem_;
            Special.GameServices = Services;
            BattleGear.Sound = soundMaster_;
            BattleGear.ParticleMultiSystem = particleMultiSystem_;
            MageControllerGamepad.Sound = soundMaster_;
            MageControllerMouseKeyboard.Sound = soundMaster_;
            FancyMenuEntry.Sound = soundMaster_;
            ParticleGenerator.GameServices = Services;
            GameModeLoader.GameServices = Services;
            GameOver.Sound = soundMaster_;
            LocalLobbySlot.GameServices = Services;
            GameObjectManager<Projectile>.GameServices = Services;
            MainMenuScreen.GameServices = Services;
            PauseMenuScreen.GameServices = Services;

            // Update calls GamePurchased only while this flag is true and the Guide reports a full
            // licence, so starting at false keeps that branch off.
            GameState.IsTrialMode = false;
            
            // These static events send the main menu's buy request and cancel action back into
            // PurchaseGameTriggered and MainMenuCanceled.
            MainMenuScreen.BuyGameEvent += PurchaseGameTriggered;
            MainMenuScreen.MenuCanceled += MainMenuCanceled;

            // The screen manager is created and initialised here, and StartUp calls Initialize
            // again on each start-up pass before it adds screens.
            screenManager_ = new ScreenManager(this);
            screenManager_.Initialize();
        }

        protected override void Initialize()
        {
            // In XNA, base.Initialize calls LoadContent, so the screen manager and particle
            // systems are loaded before the loaders below run.
            base.Initialize();

            // The loaders run in this fixed order, with creatures last; reorder them only if none
            // of them reads data from another.
            AnimationLoader.Initialize();
            PowerUpLoader.Initialize();
            DamageSphereLoader.Initialize();
            ProjectileLoader.Initialize();
            WeaponLoader.Initialize();
            AttackPatternLoader.Initialize();
            CreatureLoader.Initialize();

            // This only sets up the shared save device; Update then polls SharedSaveDevice.IsReady
            // before any save data is read.
            StorageDeviceHandling.SetupSharedStorageDevice();
        }

        protected override void LoadContent()
        {
            // ContentManager and GraphicsDevice must be assigned before screenManager_.LoadContent
            // runs, and the standard font is set only after that.
            screenManager_.ContentManager = Content;
            screenManager_.GraphicsDevice = graphics_.GraphicsDevice;

            screenManager_.LoadContent();

            screenManager_.SetStandardFont("Fonts/nightshade22");

            // The returned texture is discarded; the ContentManager caches loaded assets, so later
            // loads of the lobby background by the same name reuse this instance.
            Content.Load<Texture2D>("Graphics/Screens/localLobbyBackground");

            InitializeParticleMultiSystem();
        }

        void InitializeParticleMultiSystem()
        {
            // Each asset found in the AirSystems folder becomes one particle system, loaded from
            // its full path and keyed by its bare asset name.
            List<string> airSystemAssetnames = Utilities.GetContentAssetnames<ParticleSystemSettings>(Content, "Graphics/Particles/AirSystems");
            
            // Clearing first means a repeated call rebuilds the set without adding the same system
            // twice.
            particleMultiSystem_.RemoveAllSystems();

            foreach (string assetName in airSystemAssetnames)
                particleMultiSystem_.AddParticleSystem("Graphics/Particles/AirSystems/" + assetName, assetName);

            // Components that need the particle system look it up in Services under the
            // IParticleMultiSystem interface.
            Services.AddService(typeof(IParticleMultiSystem), particleMultiSystem_);
        }

        protected override void BeginRun()
        {
            // The first start shows the logo; the logo's callback later calls StartUp(false).
            StartUp(true);
        }

        /// <summary>
        /// With showLogo true, only the logo screen is added and the method returns. Its callback
        /// then runs the false branch, which adds the background and splash screens.
        /// MainMenuCanceled and GamePurchased use that same false branch to return to the splash.
        /// </summary>
        protected void StartUp(bool showLogo)
        {
            if (showLogo)
            {
                // ResetElapsedTime keeps the time spent loading or switching from showing up as
                // one long frame in the next Update.
                ResetElapsedTime();

                screenManager_.Initialize();

                screenManager_.AddScreen(new LogoScreen(() => StartUp(false)));
                return;
            }

            ResetElapsedTime();

            screenManager_.Initialize();

            screenManager_.AddScreen(new BackgroundScreen());

            splashScreen_ = new SplashScreen();
            // The handler is attached before the screen is added, so a start press during the
            // splash's first update is not lost.
            splashScreen_.StartButtonPressed += StartPressDetected;

            screenManager_.AddScreen(splashScreen_);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
            screenManager_.UnloadContent();
        }

        /// <summary>
        /// Looks up the gamer signed in on the pad that asked. If there is none, or the gamer is a
        /// guest or not on Live, a message box offers sign-in. Otherwise the marketplace opens, and
        /// any exception from it is ignored so the menu keeps running.
        /// </summary>
        private void PurchaseGameTriggered(PlayerIndex playerIndex)
        {
            SignedInGamer slappyGamer = Gamer.SignedInGamers[playerIndex];

            if (slappyGamer == null || slappyGamer.IsGuest || !slappyGamer.IsSignedInToLive)
            {
                var confirmBuyMessageBox = new MessageBoxScreen("Sign in with a Live Account\nto purchase the game.");
                screenManager_.AddScreen(confirmBuyMessageBox, playerIndex);

                // Accepting opens the sign-in guide with one pane, and online accounts are not
                // required.
                confirmBuyMessageBox.Accepted += (s, e) => Guide.ShowSignIn(1, false);
            }
            else
            {
                try
                {
                    Guide.ShowMarketplace(playerIndex);
                }
                catch { }
            }
        }

        /// <summary>
        /// Clears the trial flag. It restarts to the splash only when no gameplay or logo screen is
        /// present, so a running match or the logo sequence is not cut off.
        /// </summary>
        private void GamePurchased()
        {
            GameState.IsTrialMode = false;

            if (!screenManager_.ContainsScreen<GameplayScreen>() && !screenManager_.ContainsScreen<LogoScreen>())
            {
                StartUp(false);
            }
        }

        /// <summary>
        /// The device that pressed start decides the input style: a keyboard shows the menu mouse
        /// cursor and the HUD crosshair, and a gamepad hides both.
        /// </summary>
        private void StartPressDetected(PlayerIndex playerIndex, bool usingKeyboard)
        {
            if (usingKeyboard)
                MenuScreen.ShowMouseCursor = true;
            else
                MenuScreen.ShowMouseCursor = false;

            Player newPlayer = new Player();
            newPlayer.IsUsingKeyboard = usingKeyboard;
            newPlayer.XboxPlayerIndex = playerIndex;
            // The starting player always takes slot 0 and keeps the pad index so later input can
            // be read from the same controller.
            PlayerState.Players[0] = newPlayer;

            // The splash is removed before the main menu is added for the same player index.
            screenManager_.RemoveScreen(splashScreen_);

            screenManager_.AddScreen(new MainMenuScreen(), playerIndex);
            MultiHUD.DoDrawCrosshair = usingKeyboard;
        }

        private void MainMenuCanceled()
        {
            StartUp(false);
        }

        /// <summary>
        /// If loading "hiscores.dat" throws for any reason, a fresh set is created and initialised.
        /// The one instance is shared with the hiscores screen, GameStarter and GameOver, so a
        /// score recorded by one is seen by the others.
        /// </summary>
        private static void LoadHiscoresListings()
        {
            HiscoresSet currentSet;

            try
            {
                currentSet = Savegame.LoadData<HiscoresSet>("hiscores.dat");
            }
            catch
            {
                currentSet = new HiscoresSet();
                currentSet.Initialize();
            }

            HiscoresScreen.HiscoresSet = currentSet;
            GameStarter.HiscoresSet = currentSet;
            GameOver.HiscoresSet = currentSet;            
        }

        /// <summary>
        /// A failed load of "settings.xml" falls back to defaults, and both paths then share the
        /// result so the static consumers are never left without settings.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                GameState.GameSettings = Savegame.LoadData<GameSettings>("settings.xml");
            }
            catch
            {
                SetDefaultGameSettings();
            }

            ShareGameSettings();
        }

        /// <summary>
        /// Every consumer gets the same GameSettings object that lives in GameState, so a change
        /// made in the options menu is seen by the HUD, help and game start. Only the volumes are
        /// copied into the sound system, and that happens here.
        /// </summary>
        private void ShareGameSettings()
        {
            OptionsMenuScreen.GameSettings = GameState.GameSettings;
            soundMaster_.SetMusicVolume(GameState.GameSettings.MusicVolume);
            soundMaster_.SetSfxVolume(GameState.GameSettings.SfxVolume);
            HelpScreen.GameSettings = GameState.GameSettings;
            GameStarter.GameSettings = GameState.GameSettings;
            MultiHUD.GameSettings = GameState.GameSettings;
            GameModeSelectionMenu.GameSettings = GameState.GameSettings;
            GameOver.GameSettings = GameState.GameSettings;
        }

        /// <summary>
        /// Defaults are music volume 0.5, effects volume 1.0, in-game help on and a title-safe HUD.
        /// The current game version is stamped on so saved settings carry it.
        /// </summary>
        private void SetDefaultGameSettings()
        {
            GameState.GameSettings = new GameSettings();

            GameState.GameSettings.MusicVolume = 0.5f;
            GameState.GameSettings.ShowIngameHelp = true;
            GameState.GameSettings.SfxVolume = 1.0f;
            GameState.GameSettings.Version = Constants.GameVersion;
            GameState.GameSettings.TitleSafeHUD = true;
        }

        protected override void Update(GameTime gameTime)
        {
            // The frame's GameTime is stored before any component updates, so code that reads
            // GameState.GameTime sees the current frame.
            GameState.GameTime = gameTime;
            base.Update(gameTime);

            screenManager_.Update(gameTime);
            soundMaster_.Update(gameTime);
            VibrationComponent.Update(gameTime);

            StorageDeviceHandling.Update(gameTime);
            if (GameState.IsTrialMode && !Guide.IsTrialMode)
            {
                GamePurchased();
            }

            // This runs once, on the first frame the save device is ready. Hiscores and settings
            // load before GameModeLoader, and SetupScreen comes after LoadSettings because it
            // reads the loaded FullScreen value.
            if(!gameDataLoaded_ && StorageDeviceHandling.SharedSaveDevice.IsReady)
            {
                LoadHiscoresListings();
                LoadSettings();
                GameModeLoader.Initialize();
                gameDataLoaded_ = true;

                Resolution.SetupScreen(GameState.GameSettings.FullScreen);
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Resolution.BeginDraw runs before the clear and before the screens draw, so the whole
            // frame uses the resolution setup.
            Resolution.BeginDraw();
            graphics_.GraphicsDevice.Clear(Color.Black);

            screenManager_.Draw(gameTime);
        }
    }
}
