/*
 * Spawns power-ups on a timer. The generation rate, in power-ups per second, is turned into a
 * millisecond countdown; each time the countdown expires, a power-up is placed at a random
 * playfield position and the countdown restarts. Assigning GenerationRate restarts the countdown
 * at once. Each wave raises the rate above the base rate given at construction. With no candidate
 * list any power-up may be chosen, otherwise only those ids. Manager must be set before the first
 * countdown expires.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using TorteNor;

using Microsoft.Xna.Framework;

using AlroZa.ScreenComponents;
using AlroZa.Loader;
using MiroDor;
#endregion

namespace AlroZa.Generators
{
	class RandomPowerUpGenerator : IGameObjectGenerator
	{
		#region Private Attributes

		private float generationRate_;
		private float baseGenerationRate_;
		private TimeSpan interval_;
		private List<int> candidateIds_;
		#endregion

		public GenericGameObjectManager Manager
		{
			get;
			set;
		}

		public float GenerationRate
		{
			get { return this.generationRate_; }
			set
			{
				this.generationRate_ = value;
				this.ResetInterval();
			}
		}

		#region Constructors
		public RandomPowerUpGenerator(float generationRate)
			: this(generationRate, null) { }

		public RandomPowerUpGenerator(float generationRate, List<int> candidateIds)
		{
			this.GenerationRate = generationRate;
			// Read after the property setter has run, so the base equals the constructor argument.
			this.baseGenerationRate_ = this.generationRate_;

			this.candidateIds_ = candidateIds;
		}
		#endregion

		#region Update Logic
		void IGameObjectGenerator.Update(GameTime gameTime)
		{
			this.interval_ -= gameTime.ElapsedGameTime;

			if (this.interval_ < TimeSpan.Zero)
			{
				this.GeneratePowerUp();
				this.ResetInterval();
			}
		}
		#endregion

		#region Helper
		private void ResetInterval()
		{
			// For example, a rate of 0.2 gives 5000 ms; the fractional milliseconds are truncated
			// by the int cast.
			this.interval_ = new TimeSpan(0, 0, 0, 0, (int)(1000f / this.generationRate_));
		}

		private void GeneratePowerUp()
		{
			PowerUp powerUp = null;

			if (this.candidateIds_ == null)
				powerUp = PowerUpLoader.GetRandomSignature();
			else
				powerUp = PowerUpLoader.GetRandomSignature(this.candidateIds_);

			this.Manager.AddObject(powerUp, Playfield.GetRandomPosition(300, 300));
		}

		void IGameObjectGenerator.WaveStarted(int waveNumber)
		{
			// Scales from the base rate, not the current one, so waves don't compound; with base
			// 0.2, wave 4 gives 0.4, which is 2500 ms.
			this.GenerationRate = this.baseGenerationRate_ + (waveNumber * 0.05f);
		}

		void IGameObjectGenerator.WaveFinishedSpawning(int waveNumber) { }

		void IGameObjectGenerator.SetNumberOfPlayers(int n) { }

		void IGameObjectGenerator.Initialize() { }
		#endregion
	}
}
