/*
 * Runs survival play as a loop of waves. Update steps a mode machine from pause to wave start to
 * running to finished and back, one step per frame apart from the timed pause. Each new wave plays
 * one of two neighbouring patterns at random, raises monster health and damage every
 * nWavesPerDifficulty_ waves, and gives each active hero a power-up. Draw shows the wave number,
 * the elapsed time and a fading "Survive" banner after the first start.
 */
using System;
using System.Linq;
using TorteNor;
using AlroZa.Creatures;
using AlroZa.Loader;
using MiroDor.Graphics;
using MiroDor;
using ScreenManagement.Services;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlroZa.ScreenComponents
{
    class SurvivalControl : WaveControlBase
    {
        SpriteFont smallFont_;
        SpriteFont font_;
        SpriteFont bigFont_;
        TimeSpan pauseTime_;
        bool showedSurvive_;
        int monsterLevel_ = 1;
        double blendTime_;
        float alpha_;
        /// <summary>
        /// Reset only in Initialize, so the timer shows the whole run rather than the current wave.
        /// </summary>
        TimeSpan timePassed_;
        float hpMultiplier_;
        float damageMultiplier_;
        int waveToPlay_;
        int nWavesPerDifficulty_;

        protected override void Load()
        {
            var content = Parent.ContentManager;
            smallFont_ = content.Load<SpriteFont>("Fonts/nightshade15");
            font_ = content.Load<SpriteFont>("Fonts/nightshade18");
            bigFont_ = content.Load<SpriteFont>("Fonts/nightshade36");
        }

        public override void Initialize(int fromWave)
        {
            currentWave_ = fromWave - 1;
            mode_ = Mode.Initializing;
            timePassed_ = TimeSpan.Zero;
            // Half the pattern count, because each wave step uses a pair of pattern slots in
            // StartNextWave.
            nWavesPerDifficulty_ = WavePattern.Waves.Count() / 2;
        }

        public override void Draw()
        {
            if (mode_ == Mode.Finished)
                return;

            var sb = Parent.ScreenManager.SpriteBatch;
            sb.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Resolution.GetTransformationMatrix());
            string text;

            if (waveController_.ControllingWave != null)
            {
                text = TimeSpanToString(timePassed_);
                DrawCenteredText(smallFont_, "Wave #" + (currentWave_ + 1), new Vector2(640, 95), Color.White, Color.Black);
                DrawCenteredText(font_, text, new Vector2(640, 120), Color.White, Color.Black);
            }

            if (alpha_ > 0f)
            {
                // White with every channel scaled by alpha, the premultiplied form that AlphaBlend
                // expects, so the fill fades together with the stroke.
                Color fillColor = new Color(alpha_, alpha_, alpha_, alpha_);
                Color strokeColor = new Color(0, 0, 0, alpha_);
                DrawCenteredText(bigFont_, "Survive", 640, 180, fillColor, strokeColor);
            }
            sb.End();
        }

        public override void Update(GameTime gameTime)
        {
            timePassed_ += gameTime.ElapsedGameTime;
            switch(mode_)
            {
                case Mode.Initializing:
                    pauseTime_ = new TimeSpan(0, 0, 0, 0, Constants.PauseBetweenWaves);
                    mode_ = Mode.Pausing;
                    break;
                case Mode.Pausing:
                    pauseTime_ -= gameTime.ElapsedGameTime;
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
                    if (IsCurrentWaveCleared())
                        mode_ = Mode.WaveFinished;

                    // This is sent again on every frame in which no creatures remain to spawn,
                    // until the wave is cleared.
                    if (waveController_.RemainingCreatures == 0)
                    {
                        Playfield.WaveFinishedSpawning(waveController_.WaveNumber);
                    }
                    break;
                case Mode.WaveFinished:
                    mode_ = Mode.Initializing;
                    break;
            }
            if (blendTime_ > 0)
            {
                blendTime_ -= gameTime.ElapsedGameTime.TotalMilliseconds;
                // alpha_ runs from about 2 down to 0 over 3500 ms. Color clamps values above 1, so
                // the banner stays solid for about 1750 ms and then fades. The last step can leave
                // alpha_ slightly negative, which Draw treats as hidden.
                alpha_ = (float)(blendTime_ / 1750);
            }
        }

        public override void SetNumberOfPlayers(int number)
        {
            numberOfPlayers_ = number;
            // Waves are sized for about half the players, rounded up: 1 or 2 players give 1, and 3
            // or 4 give 2.
            int usedNumbers = Math.Max(1, (number + 1) / 2); 
            waveController_.SetNumberOfPlayers(usedNumbers);
        }

        protected override void StartNextWave()
        {
            base.StartNextWave();
            currentWave_++;

            SetupMonsterLevel();

            // Each wave step maps to a pair of patterns: with 10 patterns, currentWave_ 3 gives
            // slot 6, and the coin flip plays 6 or 7.
            waveToPlay_ = (currentWave_ * 2) % WavePattern.Waves.Count();
            waveToPlay_ = BpRandom.FlipCoin() ? waveToPlay_ : (waveToPlay_ + 1);

            var soundMaster = Parent.ScreenManager.Game.Services.GetService(typeof(ISoundMaster)) as ISoundMaster;

            if(! showedSurvive_)
            {
                soundMaster.PlaySfx("wave-start", Vector2.Zero);
                showedSurvive_ = true;
                blendTime_ = 3500;
                alpha_ = 1f;
            }

            soundMaster.PlayMusic("ZombielandFull", false);

            waveController_.Initialize(WavePattern.Waves[waveToPlay_]);
            foreach(Hero hero in PlayerState.ActiveHeroes)
            {
                hero.TakePowerUp(PowerUpLoader.GetSignature(32), false);
            }

            Playfield.WaveStarted(currentWave_ + 1);
        }

        private void SetupMonsterLevel()
        {
            // Integer division steps the level: with 5 waves per difficulty, currentWave_ 7 is
            // level 1, giving 2.25× health and 1.66× damage.
            monsterLevel_ = currentWave_ / nWavesPerDifficulty_;
            hpMultiplier_ = 1f + (monsterLevel_ * 1.25f);
            damageMultiplier_ = 1f + (monsterLevel_ * 0.66f);

            waveController_.HpMultiplier = hpMultiplier_;
            waveController_.DamageMultiplier = damageMultiplier_;
        }
    }
}
