/*
 * Spawns power-ups during wave-based play. A timer drops a random power-up from the ids unlocked
 * so far. A timed table drops one at the playfield centre after a fixed play time. Some waves open
 * with power-ups placed around the centre. WaveStarted sets the rate and the candidate list, and
 * on wave 1 it resets everything through Initialize; Update counts the timers down. More players
 * raise the spawn rate, and score power-ups are held back once a wave has finished spawning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorteNor;
using AlroZa.ScreenComponents;
using AlroZa.Loader;
using MiroDor;
using Microsoft.Xna.Framework;

namespace AlroZa.Generators
{
    class WarmUpPowerUpGenerator : IGameObjectGenerator
    {
        /// <summary>
        /// Power-ups per second before player scaling; WaveStarted adds 0.035 for each wave after
        /// the first.
        /// </summary>
        float                               baseGenerationRate_ = 0.1f;
        TimeSpan                            interval_;
        float                               generationRate_;
        TimeSpan                            passedTime_;
        int                                 numberOfPlayers_;
        List<int>                           candidateIds_ = new List<int>();
        /// <summary>
        /// Maps a wave number to the ids it unlocks. The candidates are the union of every entry up
        /// to the current wave, so wave 3 draws from {10, 16, 20}.
        /// </summary>
        Dictionary<int, List<int>>          wavePowerUpOccurences_ = new Dictionary<int,List<int>>();
        /// <summary>
        /// Play time after which a single power-up is placed at the centre; each entry fires once
        /// and is then removed.
        /// </summary>
        Dictionary<TimeSpan, int>           fixedPowerUpOccurences_ = new Dictionary<TimeSpan,int>();
        /// <summary>
        /// Maps a wave number to the power-up id placed around the centre as that wave starts.
        /// </summary>
        Dictionary<int, int>                waveBeginPowerUpOccurences_ = new Dictionary<int,int>();
        int[]                               scorePowerUpIds_ = new[] {20, 21, 22};
        bool                                spawnScores_;

        public GenericGameObjectManager Manager {get; set;}
        public float GenerationRate 
        {
            get {return generationRate_;}
            set
            {
                generationRate_ = value;
                ResetInterval();
            }
        }
        
        public void Initialize()
        {
            // For wave 1, Initialize runs after the GenerationRate setter in WaveStarted, so this
            // 35 s first interval replaces the rate-based one.
            interval_ = new TimeSpan(0, 0, 0, 35); // some generous time for warmup.
            passedTime_ = TimeSpan.Zero;
            generationRate_ = baseGenerationRate_;
            SetupPowerUpOccurences();
        }

        private void SetupPowerUpOccurences()
        {
            wavePowerUpOccurences_    = new Dictionary<int, List<int>>();
            fixedPowerUpOccurences_   = new Dictionary<TimeSpan, int>();
            waveBeginPowerUpOccurences_ = new Dictionary<int,int>();

            wavePowerUpOccurences_.Add(1,          new List<int>()     {10});
            wavePowerUpOccurences_.Add(2,          new List<int>()     {16});
            wavePowerUpOccurences_.Add(3,          new List<int>()     {20});
            wavePowerUpOccurences_.Add(4,          new List<int>()     {13});
            wavePowerUpOccurences_.Add(5,          new List<int>()     {14, 21});
            wavePowerUpOccurences_.Add(6,          new List<int>()     {12});
            wavePowerUpOccurences_.Add(7,          new List<int>()     {11, 15});
            wavePowerUpOccurences_.Add(8,          new List<int>()     {17, 22});

            fixedPowerUpOccurences_.Add(new TimeSpan(0, 0, 20), 10);

            waveBeginPowerUpOccurences_.Add(2, 3);
            waveBeginPowerUpOccurences_.Add(3, 3);
            waveBeginPowerUpOccurences_.Add(4, 3);
            waveBeginPowerUpOccurences_.Add(5, 3);
            waveBeginPowerUpOccurences_.Add(9, 3);
        }

        void IGameObjectGenerator.Update(GameTime gameTime)
        {
            interval_ -= gameTime.ElapsedGameTime;
            passedTime_ += gameTime.ElapsedGameTime;
            if(interval_ < TimeSpan.Zero)
            {
                GeneratePowerUp();
                ResetInterval();
            }
            ManageFixedTimePowerUps();
        }

        void ManageFixedTimePowerUps()
        {
            // The pending entries are copied first because entries are removed from
            // fixedPowerUpOccurences_ inside the loop, which is not allowed while enumerating it.
            var indicesToRemove = new Dictionary<TimeSpan, int>();
            foreach(TimeSpan timePassed in fixedPowerUpOccurences_.Keys)
            {
                indicesToRemove.Add(timePassed, fixedPowerUpOccurences_[timePassed]);
            }
            PowerUp tmp;
            foreach(TimeSpan timePassed in indicesToRemove.Keys)
            {
                if(passedTime_ > timePassed)
                {
                    tmp = PowerUpLoader.GetSignature(indicesToRemove[timePassed]);
                    Manager.AddObject(tmp, Playfield.Center);
                    fixedPowerUpOccurences_.Remove(timePassed);
                }
            }
        }

        void ResetInterval()
        {
            // At the base rate of 0.1 with one player, the factor is max(1, 0.75) = 1, giving an
            // interval of 1000 / 0.1 = 10000 ms. On wave 3 with two players the rate is 0.17 × 1.5
            // = 0.255, about 3921 ms. Fewer than two players never lowers the rate.
            float numberOfPlayerFactor = Math.Max(1, numberOfPlayers_ * 0.75f); 
            float actualRate = generationRate_ * numberOfPlayerFactor;
            interval_ = new TimeSpan(0, 0, 0, 0, (int)(1000 / actualRate));
        }

        void GeneratePowerUp()
        {
            if(candidateIds_.Count > 0)
            {
                PowerUp powerUp = PowerUpLoader.GetRandomSignature(candidateIds_);
                
                // A drawn score power-up outside spawning time is dropped, and Update still resets
                // the interval, so that slot produces nothing.
                if(scorePowerUpIds_.Contains(powerUp.Id) && ! spawnScores_) return;
                    
                Manager.AddObject(powerUp, Playfield.GetRandomPosition(300, 300));
            }
        }

        void IGameObjectGenerator.SetNumberOfPlayers(int n)
        {
            numberOfPlayers_ = n;
        }

        void IGameObjectGenerator.WaveStarted(int waveNumber)
        {
            spawnScores_ = true;
            // The rate grows linearly: wave 1 gives 0.1 and wave 5 gives 0.24.
            GenerationRate = baseGenerationRate_ + ((waveNumber - 1) * 0.035f);
			if(waveNumber == 1)
			{
				Initialize();
			}
			
            if(waveBeginPowerUpOccurences_.ContainsKey(waveNumber))
            {
                List<Vector2> positions = Playfield.GetPositionsAroundCenter(Playfield.Center, numberOfPlayers_, 100);
                PowerUp candidate;
                foreach(Vector2 position in positions)
                {
                    candidate = PowerUpLoader.GetSignature(waveBeginPowerUpOccurences_[waveNumber]);
                    Manager.AddObject(candidate, position);
                }
            }

            candidateIds_.Clear();
            for(int i = 1; i <= waveNumber; i++)
            {
                if(wavePowerUpOccurences_.ContainsKey(i))
                {
                    foreach(int powerUpId in wavePowerUpOccurences_[i])
                        candidateIds_.Add(powerUpId);
                }
            }
        }

        void IGameObjectGenerator.WaveFinishedSpawning(int waveNumber)
        {
            spawnScores_ = false;   // create no scores after this wave
        }
    }
}
