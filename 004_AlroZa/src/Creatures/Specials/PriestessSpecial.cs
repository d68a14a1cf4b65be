using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TorteNor;
using ScreenManagement.Services;
using Microsoft.Xna.Framework.Graphics;

namespace AlroZa.Creatures.Specials
{
    /// <summary>
    /// The Priestess special plays a choir sound and starts the healing particles. It then heals
    /// and shields every hero within HealingAuraRadius.
    /// </summary>
    class PriestessSpecial : Special
    {
        /// <summary>
        /// triggers Priestess' special ability
        /// </summary>
        /// <param name="position">the position on which the ability is being triggered</param>
        /// <param name="orientation">-not used-</param>
        public override void Trigger(Vector2 position, Vector2 orientation)
        {
            ISoundMaster soundMaster = GameServices.GetService(typeof(ISoundMaster)) as ISoundMaster;
            soundMaster.PlaySfx("priestess-choir", position);

            // trigger particle sys
            IParticleMultiSystem particleMultiSys = GameServices.GetService(typeof(IParticleMultiSystem)) as IParticleMultiSystem;
            particleMultiSys.AddParticles("healingAura", position, Vector2.Zero);

            // gets all player creatures around (i.e. players and decoys)
            List<CreatureBase> cbs;
            List<float> distances;
            // The radius is 220, and only Team.Heroes creatures are returned, which includes
            // decoys.
            CollisionDetection.GetCreaturesInRadius(CreaturesAround, position, Constants.HealingAuraRadius, out cbs, out distances, Team.Heroes);
            foreach(CreatureBase cb in cbs)
            {
                // applying the heal to players
                Hero hero = cb as Hero;
                // Decoys are returned too, but only Heroes are healed and shielded.
                if(hero != null)
                {
                    // A fixed 1000 heal, just under the largest class maximum of 1075.
                    hero.Heal(1000, false);

                    // give out shield powerup
                    PowerUp pwupShield = Loader.PowerUpLoader.GetPowerUpByName("Shield", 1, "", "");
                    hero.TakePowerUp(pwupShield, true);
                }
            }
         }
    }
}
