/*
 * Implements a special that spawns a stationary tower 100 units ahead of the caster on the heroes'
 * team. The tower targets the zombie team through a nearest-target selector, lives for a fixed
 * time and records the caster as its master. The caster's previous minion is killed only when the
 * new tower was actually created, so each caster keeps at most one tower.
 */
#region Using Statements
using TorteNor;

using Microsoft.Xna.Framework;

using AlroZa.Creatures.Controller;
using MiroDor;

#endregion

namespace AlroZa.Creatures.Specials
{
	class MageSpecial : Special
	{	
		public override void Trigger(Vector2 position, Vector2 orientation)
		{
			Vector2 towerPos = position + 100 * orientation;
			Creature tower = Playfield.CreatureManager.CreateCreature(1012, Team.Heroes, 1, 1f, 1f, towerPos);

			if (tower != null)
			{
				if (this.caster_.Minion != null)
					this.caster_.Minion.Kill();

				tower.LifeTime = Constants.MageTowerLifeTime;
				tower.Orientation = Vector2.UnitY;
 				tower.Controller = new MageTowerController(tower);
				tower.Controller.TargetSelector = new NearestTargetSelector();
				tower.SetTargets(Playfield.CreatureManager.TeamMembers[Team.Zombies]);
				tower.IsStationary = true;
				tower.Master = this.caster_;

				this.caster_.Minion = tower;
			}
		}
	}
}
