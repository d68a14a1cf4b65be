namespace AlroZa.Creatures
{
	/// <summary>
	/// Attack timing for a creature: each Min/Max pair bounds a randomly chosen value for the pause
	/// between rounds, the hits per round and the delay between hits.
	/// </summary>
	class AttackPattern
	{
		public int Id { get; set; }
		public string Name { get; set; }
		
		/// <summary>
		/// the time interval the creature will actually wait until the next round (> 0)
		/// </summary>
		public int IntervalMin { get; set; }
	
		/// <summary>
		/// the upper bound for the time interval the creature will actually wait until the next round (> currentMin)
		/// </summary>
		public int IntervalMax { get; set; }

		/// <summary>
		/// the number of hits the creature will actually carry out in a single (> 1), randomly selected
		/// </summary>
		public int AttacksMin { get; set; }

		/// <summary>
		/// the upper bound for the number of hits the creature will actually carry out in a single, randomly selected, round (> currentMin)
		/// </summary>
		public int AttacksMax { get; set; }

		/// <summary>
		/// the time interval the creature will actually wait before striking again (> 0)
		/// </summary>
		public int AttackDelayMin { get; set; }
		
		/// <summary>
		/// the upper bound for the time interval the creature will actually wait before striking again (> lowerBound)
		/// </summary>
		public int AttackDelayMax { get; set; }
	}
}
