/*
 * Runs one gameplay session. It builds the screen's components from the game mode settings, steps
 * them each frame, and opens the pause, help and game-over screens. LoadContent makes four
 * playfield-sized render targets and loads the combining shader. SetupGame then clears and
 * rebuilds all components in a fixed order. Update counts down the static hackFrames_, which
 * reruns SetupGame once and blanks the output until it reaches zero, and then handles the help
 * timer, crosshair, pause fade and game-over checks. Draw renders the light map and the playfield
 * layers into separate targets, merges them with the shader, and hands the result to the viewport
 * drawer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TorteNor;
using ScreenManagement.Services;
using AlroZa.Sound;
using AlroZa.ScreenComponents;
using AlroZa.ScreenComponents.PlayfieldDrawing;
using ScreenManagement;
using AlroZa.Misc;
using AlroZa.Generators;
using AlroZa.Creatures;
using TorteNor.WaveControl;




namespace AlroZa.Screens
{
    class GameplayScreen : GameScreen
    {
        #region Fields

        SpriteFont gameFont_;
        FpsCounter fpsCounter_;
        GroundPatchDrawer groundDrawer_;
        MultiHUD multiHud_;
		LiveDebugger liveDebugger_;
        ViewportDrawer viewportDrawer_;

        GameOver gameOverScreen_;

        RenderTarget2D groundRenderTarget_;
        RenderTarget2D playfieldRenderTarget_;
        RenderTarget2D lightMap_;
        RenderTarget2D finalImage_;
        private LightingDrawerPro lightmapDrawer_;
        IParticleMultiSystem particleMultiSystem_;
        WaveControlBase WaveControl;
        Effect combinedShader_;
     
        
        GameModeSettings gameModeSettings_;

       

        /// <summary>
        /// Fade level toward the pause screen, moving between 0 and 1 in steps of 1/32 per Update,
        /// so a full fade takes 32 updates.
        /// </summary>
        float pauseAlpha_;
        bool gameOver_;
        /// <summary>
        /// Set once the wave control reports Finished, which starts the two-second delay before the
        /// winning game-over screen.
        /// </summary>
        bool gameFinished_;
		
		bool initialized_;

        // for the Controls help screen on start
        bool showControls_;
        /// <summary>
        /// Counts down from two seconds when showControls_ is set, and stays zero otherwise.
        /// </summary>
        System.TimeSpan timeToShowControls_ = TimeSpan.Zero;

        /// <summary>
        /// Remaining delay before the game-over screen after the waves finish. Zero means no delay
        /// is running.
        /// </summary>
        System.TimeSpan gameOverTime_;

        /// <summary>
        /// Because this is static, the count of 80 is shared by every GameplayScreen in the
        /// program. Once it reaches zero it stays there, so later screens skip both the rebuild in
        /// Update and the black frames in Draw.
        /// </summary>
        static int hackFrames_ = 80;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen(GameModeSettings gameModeSettings, bool showControls)
        {
            gameModeSettings_ = gameModeSettings;

            showControls_ = showControls;

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);


            if (showControls_)
            {                
                timeToShowControls_ = new System.TimeSpan( 0, 0, 0, 2 );
            }
        }


       
        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            gameFont_ = ContentManager.Load<SpriteFont>("Fonts/gamefont");

            // ResetElapsedTime keeps the XNA game loop from trying to catch up on the time spent
            // loading.
            ScreenManager.Game.ResetElapsedTime();

            // All four targets share the playfield size and back-buffer format. Ground, playfield
            // and light each get their own target, and finalImage_ holds the shaded result that
            // the viewport drawer shows.
            groundRenderTarget_ =
                new RenderTarget2D(
                    ScreenManager.GraphicsDevice, Playfield.Width, Playfield.Height,
                    false, ScreenManager.GraphicsDevice.PresentationParameters.BackBufferFormat,
                    DepthFormat.Depth24);

            playfieldRenderTarget_ = new RenderTarget2D(
                    ScreenManager.GraphicsDevice, Playfield.Width, Playfield.Height,
                    false, ScreenManager.GraphicsDevice.PresentationParameters.BackBufferFormat,
                    DepthFormat.Depth24);

            lightMap_ = new RenderTarget2D(
                    ScreenManager.GraphicsDevice, Playfield.Width, Playfield.Height,
                    false, ScreenManager.GraphicsDevice.PresentationParameters.BackBufferFormat,
                    DepthFormat.Depth24);

            finalImage_ = new RenderTarget2D(
                    ScreenManager.GraphicsDevice, Playfield.Width, Playfield.Height,
                    false, ScreenManager.GraphicsDevice.PresentationParameters.BackBufferFormat,
                    DepthFormat.Depth24);

            combinedShader_ = ContentManager.Load<Effect>("Shader/combinedShader");

            // Setup must follow the render targets above, because AddDrawers hands
            // groundRenderTarget_ to the ground drawer.
            SetupGame(0);

        }

        /// <summary>
        /// The render targets are not loaded through the ContentManager, so they are disposed here.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
            groundRenderTarget_.Dispose();
            playfieldRenderTarget_.Dispose();
            lightMap_.Dispose();
            finalImage_.Dispose();
        }



        public void SetupGame(Int32 waveNumber)
        {
            // Removing all components first lets SetupGame run again, as it does when hackFrames_
            // reaches zero, without keeping the previous session's components attached.
            base.RemoveAllComponents();

            AddDrawers();
            InitializeGameSession();            
            // Wave control is created before StartGenerators, because StartGenerators registers
            // WaveControl.WaveController with the creature manager.
            InitializeWaveControl(gameModeSettings_, waveNumber);
                               
            StartGenerators(gameModeSettings_);

            Playfield.PlacePlayers(PlayerState.Players);

            // Until this flag is set, Draw first clears the screen to black.
            initialized_ = true;
        }

        void AddDrawers()
        {
            groundDrawer_ = new
            GroundPatchDrawer(gameModeSettings_.PlayfieldScenario, groundRenderTarget_, Playfield.Width, Playfield.Height);



            List<Creature> heroList = new List<Creature>();
            foreach (Hero h in PlayerState.ActiveHeroes)
                heroList.Add(h);

            // With one active hero the last argument is 2 * 1 / 31.25f = 0.064. With more heroes
            // it is 1 / 31.25f = 0.032.
            if (PlayerState.ActiveHeroes.Count == 1)
            viewportDrawer_ = new ViewportDrawer(heroList, Playfield.Center, 0.5f, 2 * 1 / 31.25f);
            else
            viewportDrawer_ = new ViewportDrawer(heroList, Playfield.Center, 0.5f, 1 / 31.25f);   

            fpsCounter_ = new FpsCounter();
            multiHud_ = new MultiHUD();
			liveDebugger_ = new LiveDebugger();

			liveDebugger_.GameMode = gameModeSettings_.Name;

            lightmapDrawer_ = new LightingDrawerPro(Playfield.Width, Playfield.Height, Color.Black);

            AddComponent(groundDrawer_);
            AddComponent(viewportDrawer_);
            AddComponent(fpsCounter_);
            AddComponent(multiHud_);
			AddComponent(liveDebugger_);
            AddComponent(lightmapDrawer_);
        }

        void InitializeGameSession()
        {
            
            Playfield.Initialize();           

            AddComponent(Playfield.CreatureManager);            
            AddComponent(Playfield.PowerUpManager);
            AddComponent(Playfield.GameObjectManager);            
            AddComponent(Playfield.ProjectileManager);         
            AddComponent(Playfield.TextDrawer);
            
            // The particle system must be registered in the game's services, since the next line
            // calls it without a null check.
            particleMultiSystem_ = ScreenManager.Game.Services.GetService(typeof(IParticleMultiSystem)) as IParticleMultiSystem;
            particleMultiSystem_.AttachToGameScreen(this);
                        
            // These are static fields, so every GameObject and Special sees the creature lists of
            // the most recently set-up session.
            GameObject.CreaturesAround = Playfield.CreatureManager.Creatures;
            GameObject.TeamMembers = Playfield.CreatureManager.TeamMembers;

            Creatures.Specials.Special.CreaturesAround = Playfield.CreatureManager.Creatures;

            Projectile.PlayfieldBoundary = Playfield.Boundary;
        }

        void StartGenerators(GameModeSettings gameSettings)
        {
            if (WaveControl != null)
            {
                WaveControl.SetNumberOfPlayers(gameSettings.NumberOfPlayers);
                Playfield.CreatureManager.AddSpawner(WaveControl.WaveController);
            }

            // Every spawner and power-up generator is told the player count before it is
            // registered.
            foreach (ICreatureSpawner spawner in gameSettings.CreatureSpawners)
            {
                spawner.SetNumberOfPlayers(gameSettings.NumberOfPlayers);
                Playfield.CreatureManager.AddSpawner(spawner);
            }

            foreach (IGameObjectGenerator generator in gameSettings.PowerUpGenerators)
            {
                generator.SetNumberOfPlayers(gameSettings.NumberOfPlayers);
                Playfield.PowerUpManager.AddGenerator(generator);
            }

            Playfield.ParticleGeneratorCollection = gameSettings.ParticleGenerators;
            AddComponent(Playfield.ParticleGeneratorCollection);
            Playfield.ParticleGeneratorCollection.Initialize();
        }
        void InitializeWaveControl(GameModeSettings mode, int waveNumber )
        {

        
             // WaveControlType.None leaves WaveControl null, which turns off the wave branches in
             // StartGenerators, CheckForGameOver and Draw.
             switch (mode.WaveControl)
            {
                case WaveControlType.WaveControl:
                    WaveControl = new WaveControl();
                    break;

                case WaveControlType.SurvivalControl:
                    WaveControl = new SurvivalControl();
                    break;

                case WaveControlType.None:
                    break;
            }

            if (WaveControl != null)
            {
                // Each wave control gets a fresh SingleWaveController and the mode's current wave
                // pattern, then starts at the given wave number.
                WaveControl.WaveController = new AlroZa.Creatures.Spawner.SingleWaveController();
                WaveControl.WavePattern = mode.WavePattern;
                WaveControl.Initialize(waveNumber);
                base.AddComponent(WaveControl);

            }
        }

        public void ChangeWavePattern(WavePattern newWavePattern)
        {
            // Only the settings change here. The running wave control keeps its pattern until
            // InitializeWaveControl copies mode.WavePattern again on the next SetupGame.
            gameModeSettings_.WavePattern = newWavePattern;
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            if (gotFocus_)
            {
                ScreenManager.Game.IsMouseVisible = false;
            }

            // Counts down once per Update. On the step from 1 to 0, which is the 80th update
            // overall, the whole session is rebuilt through SetupGame(0).
            if (hackFrames_ > 0)
            {
                hackFrames_--;
                if ( hackFrames_ == 0 )
                {
                    SetupGame( 0 );
                }
            }

            if (showControls_)
            {
                // After two seconds of game time, the automatic in-game help screen opens, and
                // clearing the flag keeps it from opening again.
                timeToShowControls_ -= gameTime.ElapsedGameTime;

                if (timeToShowControls_ < System.TimeSpan.Zero)
                {
                    ScreenManager.AddScreen(new HelpScreen(HelpScreen.Mode.IngameAuto), null);
                    showControls_ = false;
                }
            }

            SetupCrosshair(otherScreenHasFocus, coveredByOtherScreen);

            // The base update always receives false for coveredByOtherScreen, while the real value
            // still drives pauseAlpha_ below.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
                pauseAlpha_ = Math.Min(pauseAlpha_ + 1f / 32, 1);
            else
                pauseAlpha_ = Math.Max(pauseAlpha_ - 1f / 32, 0);

            if (IsActive)
            {
                CheckForGameOver(gameTime);
            }
        }
        /// <summary>
        /// Security check for false fire sticky behaviour
        /// </summary>
        private static void SetupCrosshair(bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The crosshair shows only when a keyboard player's hero is not in state Dead and no
            // other screen covers or has focus.
            bool keyboardIsControlling = false;
            for (int i = 0; i < Constants.MaxPlayers; i++)
            {
                if (PlayerState.Players[i] != null && 
                    PlayerState.Players[i].IsUsingKeyboard &&
                    PlayerState.Players[i].ControllingHero.State != CreatureState.Dead)
                        keyboardIsControlling = true;
            }

            MultiHUD.DoDrawCrosshair = keyboardIsControlling && 
                                                !otherScreenHasFocus && 
                                                !coveredByOtherScreen;
        }

       
        void CheckForGameOver(GameTime gameTime)
        {
            // This block runs only after the finished waves have set gameOverTime_. When its two
            // seconds run out, the winning game-over screen opens and every active hero is set
            // inactive.
            if (gameOverTime_ > TimeSpan.Zero)
            {
                gameOverTime_ -= gameTime.ElapsedGameTime;
                if (gameOverTime_ < TimeSpan.Zero)
                {
                    gameOver_ = true;
                    gameOverScreen_ = new GameOver(PlayerState.ActiveHeroes, true);
                    AlwaysUpdate = true;
                    ScreenManager.AddScreen(gameOverScreen_, ControllingPlayer);
                    foreach (Hero h in PlayerState.ActiveHeroes)
                    {
                        h.Active = false;
                    }
                }
            }
            // When all players are dead, the losing game-over screen opens at once, and gameOver_
            // keeps it from opening again every frame. AlwaysUpdate is set in both cases, which
            // also stops Draw from applying its fade.
            if (PlayerState.AllPlayersDead && !gameOver_)
            {
                gameOver_ = true;
                gameOverScreen_ = new GameOver(PlayerState.ActiveHeroes, false);
                AlwaysUpdate = true;
                ScreenManager.AddScreen(gameOverScreen_, ControllingPlayer);            
            }

            // This holds when the wave control reports Finished while gameFinished_ is still
            // false. It then starts the two-second delay checked at the top of this method.
            if (WaveControl != null && (WaveControl.CurrentMode == WaveControlBase.Mode.Finished) != gameFinished_)
            {
                gameFinished_ = true;
                gameOverTime_ = TimeSpan.FromSeconds(2);
            }
        }


        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            for (int i = 0; i < Constants.MaxPlayers; i++)
            {
                if (PlayerState.Players[i] != null)
                {
                    // Look up inputs for the active player profile.
                    GamePadState gamepadState = input.CurrentGamePadStates[i];
                    KeyboardState keyboardState = Keyboard.GetState();

                    bool gamepadDisconnected = !gamepadState.IsConnected &&
                                                input.GamePadWasConnected[i];
                    // && binds tighter than ||, so a disconnected gamepad opens the pause menu for
                    // any listed player, while the pause button counts only for the player who
                    // controls this screen.
                    if (ControllingPlayer == PlayerState.Players[i].XboxPlayerIndex && 
                        input.IsPauseGame(PlayerState.Players[i].XboxPlayerIndex) || 
                        gamepadDisconnected)
                    {
                        ScreenManager.AddScreen(new Menus.PauseMenuScreen(),
                                                PlayerState.Players[i].XboxPlayerIndex);
                    }
                    else if (PlayerState.Players[i] != null &&
                        PlayerState.Players[i].ControllingHero.Controller != null)
                    {
                        PlayerState.Players[i].ControllingHero.Controller.HandleInput(input);
                    }

                }
            }
        }
        

        /// <summary>
        /// Ends the game and goes back to the main menu screen
        /// </summary>
        void QuitToMainMenu()
        {

            LoadingScreen.Load(ScreenManager, false, ControllingPlayer,
                                    new BackgroundScreen(),
                                    new Menus.MainMenuScreen());
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!initialized_)
            {
                ScreenManager.GraphicsDevice.Clear(Color.Black);
            }

            GraphicsDevice gfxDev = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The light map is drawn first into its own target, because CombineWithLight samples
            // it.
            lightmapDrawer_.Draw(lightMap_);

            // The playfield layers go into the playfield target in this order, ground first and
            // text last.
            gfxDev.SetRenderTarget(playfieldRenderTarget_);

            groundDrawer_.Draw();
            Playfield.GameObjectManager.Draw();
            Playfield.PowerUpManager.Draw();
            Playfield.CreatureManager.Draw();
            Playfield.ProjectileManager.Draw();
            particleMultiSystem_.Draw();
            Playfield.TextDrawer.Draw();

            gfxDev.SetRenderTarget(finalImage_);
            CombineWithLight();

            // Switching the target to null returns to the back buffer for the final image and the
            // HUD.
            gfxDev.SetRenderTarget(null);

            // While hackFrames_ is still counting, the screen shows only black. After that, the
            // viewport drawer shows finalImage_, then the wave display and HUD are drawn.
            if (hackFrames_ != 0)
            {
                ScreenManager.GraphicsDevice.Clear(Color.Black);
            }
            else
            {
                MiroDor.Graphics.Resolution.BeginDraw();

                viewportDrawer_.DrawScene(finalImage_, spriteBatch);
 
                if (WaveControl != null)
                {
                    WaveControl.Draw();
                }
                multiHud_.Draw();
            }

            // If the game is transitioning on or off, or if it is covered by another screen, fade to it
            // A 4-player game never goes out of "focus", so we have to fade it explicitly.
            if (!AlwaysUpdate)
            {
                if (TransitionPosition > 0 || pauseAlpha_ > 0)
                {
                    // For example, a screen fully transitioned on (TransitionAlpha 1) with
                    // pauseAlpha_ at 1 gives Lerp(0, 1, 0.5) = 0.5. The pause term alone therefore
                    // adds at most half of the fade.
                    float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha_ / 2);

                    ScreenManager.FadeBackBufferToBlack(alpha);
                }
            }
        }

        /// <summary>
        /// Merges playfieldRenderTarget_ with lightMap_ through the shader into the current target,
        /// which Draw sets to finalImage_. The shader gets the ambient light constant and the
        /// playfield size as both its screen and texture size.
        /// </summary>
        void CombineWithLight()
        {
            GraphicsDevice gfxDev = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, combinedShader_);

            combinedShader_.CurrentTechnique = combinedShader_.Techniques[0];
            
            combinedShader_.CurrentTechnique.Passes[0].Apply();
            combinedShader_.Parameters["ambientLight"].SetValue(Constants.AmbientLightIntensity);
            combinedShader_.Parameters["screenWidth"].SetValue(Playfield.Width);
            combinedShader_.Parameters["screenHeight"].SetValue(Playfield.Height);
            combinedShader_.Parameters["textureWidth"].SetValue(Playfield.Width);
            combinedShader_.Parameters["textureHeight"].SetValue(Playfield.Height);

            combinedShader_.Parameters["colorMap"].SetValue(playfieldRenderTarget_);
            combinedShader_.Parameters["lightMap"].SetValue(lightMap_);
            MiroDor.Graphics.QuadRenderer.Render(gfxDev);

            spriteBatch.End();
        }

        #endregion
    }
}
