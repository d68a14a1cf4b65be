/*
 * Runs a sequence of enemy waves as a per-frame state machine and draws its on-screen captions.
 * WaveControlBase holds the shared state: the current mode, the SingleWaveController that spawns a
 * wave, the WavePattern listing the waves, and a zero-based index of the running wave.
 * WaveControl's Update goes from Initializing through a pause to starting a wave, waits until it
 * is cleared, and awards a time bonus. It then either pauses for the next wave or shows a
 * completion message and stops in Finished. Fade timers advanced every frame in
 * UpdateMessageVariables drive the alpha values Draw uses for the wave caption, time bonus and a
 * one-time hint.
 */
using System;
using System.Collections.Generic;
using TorteNor;
using TorteNor.WaveControl;
using AlroZa.Creatures;
using AlroZa.Creatures.Spawner;
using MiroDor.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ScreenManagement;
using ScreenManagement.Services;

namespace AlroZa.ScreenComponents
{
    class WaveControlBase : ScreenComponent
    {
        public Mode CurrentMode { get { return mode_; } }
        protected Mode mode_;
        protected SingleWaveController waveController_;
        public SingleWaveController WaveController
        {
            get { return waveController_; }
            set { waveController_ = value; }
        }

        public WavePattern WavePattern { get; set; }

        /// <summary>
        /// Zero-based index of the running wave, one below the wave number shown to players.
        /// </summary>
        protected int currentWave_;
        protected int numberOfPlayers_;


        public virtual void Initialize(int fromWave)
        {
            // Set one below the first wave because StartNextWave increments before indexing
            // WavePattern.Waves: fromWave 1 gives -1, then index 0, shown as Wave 1.
            currentWave_ = fromWave - 1;
            mode_ = Mode.Initializing;

            Playfield.CreatureManager.Reset();
        }

        public override void Draw() { }

        public override void Update(GameTime gameTime) { }

        /// <summary>
        /// The count is stored and, if a controller is already assigned, forwarded to it; a
        /// controller assigned later does not receive it from here.
        /// </summary>
        public virtual void SetNumberOfPlayers(int number)
        {
            numberOfPlayers_ = number;
            if (waveController_ != null)
            {
                waveController_.SetNumberOfPlayers(number);
            }
        }

        protected virtual bool IsCurrentWaveCleared()
        {
            // True when no member of Team.Zombies is left. A wave counts as cleared only if
            // spawning has also finished, so an empty field between spawns does not end it.
            bool noEnemiesLeft = CollisionDetection.CountTeamMembers(Playfield.CreatureManager.Creatures, Team.Zombies) == 0;

            if (noEnemiesLeft && WaveController.FinishedSpawning)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds MM:SS by inserting the seconds part first and then putting the minutes in front:
        /// 65 seconds gives ":05" and then "01:05". Only the Minutes and Seconds components are
        /// used, so whole hours are dropped (1:02:03 shows as 02:03).
        /// </summary>
        protected static string TimeSpanToString(TimeSpan ts)
        {
            System.Text.StringBuilder stb = new System.Text.StringBuilder();
            if (ts.Seconds < 10)
            {
                stb.Insert(0, ":0" + ts.Seconds.ToString());
            }
            else
            {
                stb.Insert(0, ":" + ts.Seconds.ToString());
            }

            if (ts.Minutes < 10)
            {
                stb.Insert(0, "0" + ts.Minutes.ToString());
            }
            else
            {
                stb.Insert(0, ts.Minutes.ToString());
            }

            return stb.ToString();
        }

        protected virtual void StartNextWave()
        {
            // reset player health / mana
            PlayerState.RevivePlayers();
        }
        public enum Mode { Initializing, Pausing, StartingWave, WaveRunning, WaveFinished, ShowCompletedMessage, Finished }
    }

    class WaveControl : WaveControlBase
	{
		SpriteFont font_;
        SpriteFont messageFont_;
        SpriteFont bigFont_;
		
		TimeSpan pauseTime_;

        TimeSpan waveBlendTime_;
        TimeSpan bonusBlendTime_;
        float waveAlpha_;
        float bonusAlpha_;
        Vector2 bonusPos_ = new Vector2(640, 180 + 10);

        TimeSpan showCompleteTimer_;
        bool showCompleteMessage_ = false;

        TimeSpan sackGoblinMessageTime_;
        bool showGetSackGoblinMessage_ = false;
        bool showedGetSackGoblinMessage_ = false;
		
		int timeBonus_;

		protected override void Load()
		{
			ContentManager c = this.Parent.ContentManager;
			font_ = c.Load<SpriteFont>("Fonts/nightshade15");
            messageFont_ = c.Load<SpriteFont>("Fonts/nightshade18");
            bigFont_ = c.Load<SpriteFont>("Fonts/nightshade36");
		}

		public override void Initialize(int fromWave)
		{
            base.Initialize(fromWave);
		}

		public override void Draw()
		{
			// Nothing is drawn until the first Update has left the Initializing mode.
			if (mode_ == Mode.Initializing)
				return;
			
			SpriteBatch sb = Parent.ScreenManager.SpriteBatch;
            sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, Resolution.GetTransformationMatrix());


            // Wave number and elapsed time appear only once a wave has been handed to the
            // controller.
            if (waveController_.ControllingWave != null)
            {
                string timeText = TimeSpanToString(waveController_.TimePassed);
                DrawCenteredText(font_, "Wave #" + (currentWave_ + 1).ToString(), new Vector2(640, 95), Color.White, Color.Black);
                DrawCenteredText(font_, timeText, new Vector2(640, 120), Color.White, Color.Black);

                if (bonusAlpha_ > 0)
                {
                    // The color channels are scaled by the alpha as well, so the text fades out as
                    // a whole under the alpha-blended sprite batch.
                    Color fg = new Color(bonusAlpha_, bonusAlpha_, bonusAlpha_, bonusAlpha_);
                    Color bg = new Color(0, 0, 0, bonusAlpha_);
                    DrawCenteredText(messageFont_, "Time Bonus: " + timeBonus_, bonusPos_, fg, bg);
                }

            }

            if (waveAlpha_ > 0)
            {
                Color fg = new Color(waveAlpha_, waveAlpha_, waveAlpha_, waveAlpha_);
                Color bg = new Color(0, 0, 0, waveAlpha_);
                this.DrawCenteredText(bigFont_, "Wave " + (currentWave_ + 1).ToString(), 640, 180, fg, bg);
            }

            if (showCompleteMessage_)
            {
                this.DrawCenteredText(messageFont_, "ALL WAVES COMPLETED", new Vector2(640, 250), Color.White, Color.Black);
            }

            if (showGetSackGoblinMessage_)
            {
                this.DrawCenteredText(messageFont_, "GET THE SACK GOBLIN FOR UPGRADES !!", new Vector2(640, 250), Color.White, Color.Black);
            }
            sb.End();
		}

        /// <summary>
        /// At most one mode transition happens per frame; afterwards the fade timers are advanced
        /// regardless of mode.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            switch (mode_)
            {
                case Mode.Initializing:
                    // Constants.PauseBetweenWaves is read as milliseconds.
                    pauseTime_ = new TimeSpan(0, 0, 0, 0, Constants.PauseBetweenWaves);
                    mode_ = Mode.Pausing;
                    break;

                case Mode.Pausing:
                    pauseTime_ -= gameTime.ElapsedGameTime;
                    // The comparison is strictly below zero, so the pause ends on the first frame
                    // that overshoots it.
                    if (pauseTime_ < TimeSpan.Zero)
                    {
                        mode_ = Mode.StartingWave;
                    }
                    break;

                case Mode.StartingWave:
                    StartNextWave();
                    mode_ = Mode.WaveRunning;
                    break;

                case Mode.WaveRunning:
                    if (this.IsCurrentWaveCleared())
                    {
                        mode_ = Mode.WaveFinished;
                    }

                    // This runs on every frame in which the wave is running and the controller
                    // reports no remaining creatures, so Playfield.WaveFinishedSpawning can be
                    // called many times for the same wave.
                    if (waveController_.RemainingCreatures == 0)
                    {
                        Playfield.WaveFinishedSpawning(waveController_.WaveNumber);
                    }

                    break;

                case Mode.WaveFinished:
                    // The bonus is computed before currentWave_ changes, while the finished wave
                    // is still the controlling one.
                    CalculateTimeBonus();
                    // More waves remain when the next index is inside the pattern; otherwise the
                    // completion message runs for 3 seconds before Finished, which does nothing
                    // further.
                    if (currentWave_ >= 0 && (currentWave_ + 1) < this.WavePattern.Waves.Count)
                    {
                        pauseTime_ = new TimeSpan(0, 0, 0, 0, Constants.PauseBetweenWaves);
                        mode_ = Mode.Pausing;
                    }
                    else
                    {
                        showCompleteTimer_ = new TimeSpan(0, 0, 3);
                        showCompleteMessage_ = true;
                        mode_ = Mode.ShowCompletedMessage;
                    }
                    break;

                case Mode.ShowCompletedMessage:
                    showCompleteTimer_ -= gameTime.ElapsedGameTime;
                    if (showCompleteTimer_ < TimeSpan.Zero)
                    {
                        showCompleteMessage_ = false;
                        mode_ = Mode.Finished;
                    }
                    break;

                case Mode.Finished:
                    break;
            }
            UpdateMessageVariables(gameTime);

        }
		
        private void UpdateMessageVariables(GameTime gameTime)
        {
            if (showGetSackGoblinMessage_)
            {
                sackGoblinMessageTime_ -= gameTime.ElapsedGameTime;
                if (sackGoblinMessageTime_ < TimeSpan.Zero)
                {
                    showGetSackGoblinMessage_ = false;
                }
            }


            // While the caption timer runs, its alpha is the remaining time over 1750 ms, e.g. 875
            // ms left gives 0.5. The last decrement leaves the alpha at or below zero, which hides
            // the caption in Draw.
            if (waveBlendTime_ > TimeSpan.Zero)
            {
                waveBlendTime_ -= gameTime.ElapsedGameTime;
                waveAlpha_ = (float)((waveBlendTime_.TotalMilliseconds) / 1750.0f);
            }

            // The bonus text lasts 3 seconds: it fades in during the first second (3000 ms left
            // gives 0, 2500 gives 0.5) and stays opaque at y 180 for the next. In the last second
            // it fades out while rising up to 50 pixels, e.g. 500 ms left gives alpha 0.5 at y
            // 155.
            if (bonusBlendTime_ > TimeSpan.Zero)
            {
                bonusBlendTime_ -= gameTime.ElapsedGameTime;
                bonusAlpha_ = 1.0f;
                bonusPos_.Y = 180;
                if (bonusBlendTime_ < TimeSpan.FromSeconds(1.0))
                {
                    bonusAlpha_ = (float)bonusBlendTime_.TotalMilliseconds / 1000.0f;
                    bonusPos_.Y = 180 - 50 * (1.0f - bonusAlpha_);
                }
                else if (bonusBlendTime_ > TimeSpan.FromSeconds(2.0))
                {
                    bonusAlpha_ = 1.0f - (float)(bonusBlendTime_.TotalMilliseconds - 2000.0) / 1000.0f;
                }
            }
        }

        void CalculateTimeBonus()
        {
            // The bonus counts down from 25 seconds of slack past the wave's MinimalDuration: a
            // 60-second minimum finished in 70 seconds leaves 15, worth 1500 points with a
            // 3-second caption. Going 25 or more seconds over gives no bonus and no caption; since
            // the overrun is floored at 0, the most is 2500.
            int timeDiff = 25 - Math.Max(0, (int)waveController_.TimePassed.TotalSeconds - waveController_.ControllingWave.MinimalDuration);
            timeBonus_ = 0;
            if (timeDiff > 0)
            {
                bonusBlendTime_ = TimeSpan.FromSeconds(3.0);
                timeBonus_ = timeDiff * 100;
            }

            // Only heroes that are not dead receive the bonus; when there is none they are still
            // passed 0.
            foreach (Hero h in PlayerState.ActiveHeroes)
            {
                if (h.State != CreatureState.Dead)
                {
                    h.ScoreCounter.AddScore(timeBonus_);
                }
            }
        }

        /// <summary>
        /// Order matters: the controller must be initialized with the new wave before
        /// CheckForSackGoblins reads its ControllingWave.
        /// </summary>
        protected override void StartNextWave()
        {
            base.StartNextWave();

            currentWave_++;

            // The sound service is looked up on each wave start, and the music choice follows
            // GameState.IsTrialMode.
            ISoundMaster sd = Parent.ScreenManager.Game.Services.GetService(typeof(ISoundMaster)) as ISoundMaster;
            sd.PlaySfx("wave-start", Microsoft.Xna.Framework.Vector2.Zero);
            if (GameState.IsTrialMode)
            {
                sd.PlayMusic("ZombielandTrial", false);
            }
            else
            {
                sd.PlayMusic("ZombielandFull", false);
            }

            waveController_.Initialize(this.WavePattern.Waves[currentWave_]);

            CheckForSackGoblins();

            waveAlpha_ = 1.0f;
            waveBlendTime_ = TimeSpan.FromMilliseconds(Constants.WaveCaptionTime);

            // Playfield is told the one-based wave number.
            Playfield.WaveStarted(currentWave_+1);
        }

        /// <summary>
        /// Shows the hint for 5 seconds the first time any listed creature id appears in a wave.
        /// Nothing here clears showedGetSackGoblinMessage_, so the hint appears at most once per
        /// WaveControl instance, even across Initialize.
        /// </summary>
        private void CheckForSackGoblins()
        {
            List<int> sackGoblinIds =
                new System.Collections.Generic.List<int> { 8, 9, 17, 18 };

            foreach (int appearingCreature in waveController_.ControllingWave.GetAppearingCreatureIds())
            {
                if (sackGoblinIds.Contains(appearingCreature))
                {
                    if (showedGetSackGoblinMessage_ == false)
                    {
                        showGetSackGoblinMessage_ = true;
                        showedGetSackGoblinMessage_ = true;
                        sackGoblinMessageTime_ = TimeSpan.FromSeconds(5);
                        break;
                    }
                }
            }
        }
	}
}
