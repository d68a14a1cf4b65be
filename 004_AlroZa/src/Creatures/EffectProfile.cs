/*
 * Holds three effect name strings: death, hit and spawn.
 */
namespace AlroZa.Creatures
{
	class EffectProfile
	{
		public string DieEffect;
		public string HitEffect;
		public string SpawnEffect;
	}
}
