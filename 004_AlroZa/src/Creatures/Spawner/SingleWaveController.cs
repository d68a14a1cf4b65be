using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TorteNor;
using TorteNor.WaveControl;

namespace AlroZa.Creatures.Spawner
{
	/// <summary>
	/// This class controls the spweaning of a wave
	/// </summary>
	class SingleWaveController : ICreatureSpawner
	{
        //Time that has passed sice the beginning of the wave
		TimeSpan timePassed_;
        //The wave, this controler is controlling
	    Wave controllingWave_;

        //True, if controller has been initialized with a wave
		bool initialized_;

        //Number of Players that participate on the wave
		int nPlayers_;

        //Multiplicater for Hp of creatures in this wave
	    protected float hpMultiplier_ = 1;
        //Multiplicater for damage of creatures in this wave
	    protected float damageMultiplier_ = 1;

		#region Properties

		public TimeSpan TimePassed
		{
			get { return timePassed_; }
		}

		public Wave ControllingWave
		{
			get { return controllingWave_; }
		}

        /// <summary>
        /// Hp multiplicator
        /// </summary>
	    public float HpMultiplier
	    {
	        get { return hpMultiplier_; }
            set { hpMultiplier_ = value;}
	    }

        /// <summary>
        /// Damage multiplicator
        /// </summary>
	    public float DamageMultiplier
	    {
            get { return damageMultiplier_; }
            set { damageMultiplier_ = value;}
	    }
        
        /// <summary>
        /// Wave number of the controlling wave
        /// </summary>
		public int WaveNumber
		{
			get { if (controllingWave_ != null) return controllingWave_.Id; else return 0; }
		}

        public ScreenComponents.CreatureManager CreatureManager { get; set; }
		public bool FinishedSpawning
		{
			get { return (controllingWave_.RemainingCreatures == 0); }
		}

        /// <summary>
        /// Number of creatures remainig in wave
        /// </summary>
		public int RemainingCreatures
		{
			get { if (controllingWave_ != null) return controllingWave_.RemainingCreatures; else return 0; }
		}
		#endregion

		#region Public methods
        /// <summary>
        /// Triggers spawning of wave (not in use)
        /// </summary>
        void ICreatureSpawner.TriggerSpawn()
		{
		}

        /// <summary>
        /// Update the wave controller, and spawns creatures if nesessary
        /// </summary>
        /// <param name="gameTime"></param>
		void ICreatureSpawner.Update(GameTime gameTime)
		{
			// Nothing happens until Initialize(Wave) has set a wave.
			if (!initialized_)
				return;

			timePassed_ += gameTime.ElapsedGameTime;

            // Elapsed time is truncated to whole seconds, so 2.9 seconds counts as 2.
            List<SubWave> spawnableSubWaves = controllingWave_.GetDueSubWaves((int)timePassed_.TotalSeconds);

		    List<SubWave> spawnedSubWaves = new List<SubWave>(); 

		    foreach (SubWave subWave in spawnableSubWaves)
		    {
		        // One blocked sub wave postpones every sub wave of the wave by 3, yet the
		        // remaining due sub waves in this list are still tried.
		        if (CanSpawnSubwave(subWave))
		        {
		            SpawnSubWave(subWave);
		            spawnedSubWaves.Add(subWave);
		        }
		        else
		        {
		            //Postpone subwave for 3 seconds
                    controllingWave_.PostponeAllSubWaves(3);
		        }
		    }

		    // Only sub waves that actually spawned are finished; postponed ones stay pending.
		    controllingWave_.FinishSubWaves(spawnedSubWaves, true);
		}

        /// <summary>
        /// Checks if Creatures in Subwave can be spawned (Maximum amount not reached)
        /// </summary>
        private bool CanSpawnSubwave(SubWave subWave)
	    {
	        // The reserve is added before the player multiplication, so it scales too: with Amount
	        // 5, a reserve of 2 and 3 players, 21 free pool objects would be needed.
	        int requisitionedCreatures = subWave.Amount + Constants.ReservedCreatureSlots;

	        //check if multiplication by numbers of player is enabled
	        if (subWave.PlayerMultiplicationMode == PlayerMultiplicationMode.Amount ||
	            subWave.PlayerMultiplicationMode == PlayerMultiplicationMode.Both)
	        {
	            //multiply wanted amount with number of players
	            requisitionedCreatures = requisitionedCreatures*nPlayers_;
	        }

	        // A pool with fewer free objects leads to postponement instead of a partial spawn.
	        return (Playfield.CreatureManager.CreaturePool.RemainingObjects >= requisitionedCreatures);
	    }

        /// <summary>
        /// Sets number of players
        /// </summary>
        public void SetNumberOfPlayers(int n)
		{
			// Set this before spawning; at 0 a sub wave multiplied by players spawns no creatures.
			nPlayers_ = n;
		}

        /// <summary>
        /// Spawn subwave
        /// </summary>
        private void SpawnSubWave(SubWave subWave)
		{
            int creatureLevel = subWave.CreatureLevel;

			//default no wave multiplication (from #players)
			float playerHealthMultiplier = 1;

			// Player scaling combines with hpMultiplier_: 3 players and HpMultiplier 1.5 give
			// creatures 4.5 times health.
			if (subWave.PlayerMultiplicationMode == PlayerMultiplicationMode.Life ||
					subWave.PlayerMultiplicationMode == PlayerMultiplicationMode.Both)
			{
				//Creature health will be multiplied with #players
				playerHealthMultiplier = nPlayers_;
			}
			
			int creatureAmount = subWave.Amount;

            //Check if wave should be multiplied by players
            if (subWave.PlayerMultiplicationMode == PlayerMultiplicationMode.Amount ||
					subWave.PlayerMultiplicationMode == PlayerMultiplicationMode.Both)
			{
				// Same amount rule as CanSpawnSubwave; keep both in step so the pool check covers
				// what is spawned.
				creatureAmount = creatureAmount*nPlayers_;
			}

		    float effectiveHealthMultiplicator = playerHealthMultiplier*hpMultiplier_;

            //Spawn creatures
            for (int i = 0; i < creatureAmount; i++)
			{
                //Instanciate creature
                Creature enemy = Playfield.CreatureManager.CreateCreature(subWave.CreatureId, Team.Zombies,
			    						creatureLevel, effectiveHealthMultiplicator, damageMultiplier_, Playfield.GetRandomPosition(subWave.SpawnLocation));

                // A failed creation ends the rest of the subwave.
                if (enemy == null)
                    return;

                //Check if random position interferes with an existing creatureObject
                CreatureBase collidingTarget = CollisionDetection.GetCreatureAtPosition(Playfield.CreatureManager.Creatures, enemy.Position);

                //Pick new random positions until no existing creature is hit
                int rerolls = 0;
                while (collidingTarget != null && rerolls++ < 100)
                {
                    // Rerolls until GetCreatureAtPosition finds no creature at the new point, at
                    // most 100 times; on a crowded field the last point is kept.
                    enemy.Position = Playfield.GetRandomPosition(subWave.SpawnLocation);
                    collidingTarget = CollisionDetection.GetCreatureAtPosition(Playfield.CreatureManager.Creatures, enemy.Position);
                }
                
                //Store the list of possible targets
                enemy.SetTargets(CreatureManager.TeamMembers[Team.Heroes]);
            }
		}

        /// <summary>
        /// Sets wave
        /// </summary>
        /// <param name="wave"></param>
        public void Initialize(Wave wave)
        {
            // Postpone and finish calls act on the object returned by Clone, not on the argument.
            controllingWave_ = wave.Clone();
            controllingWave_.Initialize();
            
            // Restarting a wave restarts its schedule at zero seconds.
            timePassed_ = TimeSpan.Zero;

            initialized_ = true;
        }
        #endregion
	}
}
