using System;
using System.Collections.Generic;
using TorteNor;
using AlroZa.Loader;
using AlroZa.ScreenComponents;
using Microsoft.Xna.Framework;

namespace AlroZa.Generators
{
    /// <summary>
    /// Spawns random power-ups on a timer whose rate grows with the wave and the player count, plus
    /// fixed power-ups around the centre at chosen waves.
    /// </summary>
    class SurvivalPowerUpGenerator : IGameObjectGenerator
    {
        public GenericGameObjectManager Manager { get; set; }

        private float baseGenerationRate_ = 0.05f;
        private float generationRate_;
        public float GenerationRate
        {
            get { return generationRate_; }
            set { generationRate_ = value; ResetInterval(); }
        }

        private int numberOfPlayers_;
        private TimeSpan interval_;
        private TimeSpan passedTime_;

        /// <summary>
        /// possible spawns during the current wave;					= considered random distribution eg. candidateIds_ = {dynamite, machinegun, life energy}
        /// </summary>
        private List<int> candidateIds_ = new List<int>();

        /// <summary>
        /// wave number : list of powerup ids that may spawn			= accumulated list eg. m_possiblePowerUpSpawns = {wave number - dynamite - machinegun - life energy}
        /// {1 : { powerup1, powerup2, powerup3 }, 3: { powerup4, powerup2 }, 4 : 5: {}, 5: { powerup1, powerup1 }} represents:
        ///						{1 : { powerup1, powerup2 }, 2 : { powerup1, powerup2, powerup3 }, 3: { powerup1, powerup2, powerup3, powerup4, powerup2 }, ...}
        /// </summary>
        private Dictionary<int, List<int>> wavePowerUpOccurences_ = new Dictionary<int, List<int>>();

        /// <summary>
        /// {wave number : powerup id}													= spawned once per player around the center at the beginning of the wave
        /// </summary>
        private Dictionary<int, int> waveBeginPowerUpOccurences_ = new Dictionary<int, int>();
        public void Initialize()
        {
            // The first spawn waits 30 seconds; every later interval comes from ResetInterval.
            interval_ = new TimeSpan(0, 0, 30);
            passedTime_ = TimeSpan.Zero;
            generationRate_ = baseGenerationRate_;

            SetupPowerUpOccurences();
        }

        private void SetupPowerUpOccurences()
        {
            #region initialize powerup occurences
            wavePowerUpOccurences_ = new Dictionary<int, List<int>>();

            List<int> stuff = new List<int> { 10 }; //dyamite
            wavePowerUpOccurences_.Add(1, stuff);

            stuff = new List<int> { 13 }; //machine gun
            wavePowerUpOccurences_.Add(5, stuff);

            stuff = new List<int> { 14, 16 }; // two life energies
            wavePowerUpOccurences_.Add(10, stuff);

            stuff = new List<int> { 15 }; //wandering gun turret
            wavePowerUpOccurences_.Add(16, stuff);

            stuff = new List<int> { 17 }; //magnet
            wavePowerUpOccurences_.Add(21, stuff);
            #endregion

            #region initialize startwave powerups

            waveBeginPowerUpOccurences_ = new Dictionary<int, int>();

            waveBeginPowerUpOccurences_.Add(7, 3);
            waveBeginPowerUpOccurences_.Add(11, 3);
            waveBeginPowerUpOccurences_.Add(15, 3);
            waveBeginPowerUpOccurences_.Add(19, 3);
            waveBeginPowerUpOccurences_.Add(23, 3);
            #endregion
        }
        void IGameObjectGenerator.Update(GameTime gameTime)
        {
            interval_ = interval_.Subtract(gameTime.ElapsedGameTime);
            passedTime_ = passedTime_.Add(gameTime.ElapsedGameTime);

            // The interval is reset even when there are no candidates, so the timer keeps running
            // through waves without spawns.
            if (interval_ < TimeSpan.Zero)
            {
                GeneratePowerUp();

                ResetInterval();
            }
        }

        private void ResetInterval()
        {
            // Each player scales the rate by 0.75, never below 1: one player gives 1, two give
            // 1.5, four give 3. At the base rate 0.05 with one player the interval is 1000 / 0.05
            // = 20000 ms.
            float playerNumberMultiplier = Math.Max(1, numberOfPlayers_ * 0.75f);
            float effectiveRate = generationRate_ * playerNumberMultiplier;
            interval_ = new TimeSpan(0, 0, 0, 0, (int)(1000.0f / effectiveRate));
        }

        private void GeneratePowerUp()
        {
            //random powerups are only generated when there are any possible candidates		(among the ones that players can kill - excluding any standard powerups)
            if (candidateIds_.Count > 0)
            {
                PowerUp pu = PowerUpLoader.GetRandomSignature(candidateIds_);
                Manager.AddObject(pu, Playfield.GetRandomPosition(300, 300));
            }
        }

        //workaround until a better way is found
        void IGameObjectGenerator.SetNumberOfPlayers(int n)
        {
            numberOfPlayers_ = n;
        }

        void IGameObjectGenerator.WaveStarted(int waveNumber)
        {
            // Waves 1-3 are group 0 (rate 0.05), waves 4-6 group 1 (0.085); the 0.4 cap is reached
            // at group 10, wave 31. Setting GenerationRate also restarts the countdown.
            int waveGroup = (waveNumber - 1) / 3;
            GenerationRate = Math.Min(0.4f, baseGenerationRate_ + waveGroup * 0.035f);

            //assign initial powerups (if any) at the beginning of the wave
            if (waveNumber == 1)
                Initialize();
            // For wave 1, Initialize runs after the rate is set, so the wave keeps the 30-second
            // first interval and these tables are rebuilt before they are read.
            if (waveBeginPowerUpOccurences_.ContainsKey(waveNumber))
            {
                // One position is requested per player, so each player gets one of this wave's
                // start power-ups.
                List<Vector2> positions = Playfield.GetPositionsAroundCenter(Playfield.Center, numberOfPlayers_, 100);
                foreach (Vector2 position in positions)
                {
                    PowerUp powerUp = PowerUpLoader.GetSignature(waveBeginPowerUpOccurences_[waveNumber]);
                    Manager.AddObject(powerUp, position);
                }
            }

            //add the powerups that are respawning in this wave 
            //NOTE: the powerups are not removed again
            candidateIds_.Clear();
            // Candidates accumulate over every wave so far; e.g. at wave 10 they are {10, 13, 14,
            // 16}.
            for (int wave = 1; wave <= waveNumber; wave++)
            {
                if (wavePowerUpOccurences_.ContainsKey(wave))
                    foreach (int id in wavePowerUpOccurences_[wave])
                        candidateIds_.Add(id);
            }
        }

        void IGameObjectGenerator.WaveFinishedSpawning(int waveNumber)
        {
        }
    }
}
