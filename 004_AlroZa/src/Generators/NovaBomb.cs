/*
 * Sets off three growing rings of explosives around the point where the source creature stood when
 * the generator was made, one ring every 250 ms. The first ring goes off on the first Update, and
 * the generator removes itself from its Manager after the third. Manager must be set before that
 * third ring. The other interface members do nothing.
 */
using System;
using TorteNor;
using AlroZa.ScreenComponents;
using AlroZa.Creatures.Specials;
using AlroZa.Creatures;
using Microsoft.Xna.Framework;

namespace AlroZa.Generators
{
    class NovaBomb : IGameObjectGenerator
    {
        /// <summary>
        /// Delay in milliseconds between rings.
        /// </summary>
        private int intervalDuration_ = 250;
        private int maxBombs_ = 10;
        private int passes_ = 3;
        private float radius_ = 150;

        private BattleGear battleGear_;
        private Creature source_;
        private TimeSpan interval_; 
        private int counter_;
        private Vector2 center_;

        public GenericGameObjectManager Manager
        {
            get;
            set;
        }

        public NovaBomb(Creature source)
        {
            battleGear_ = new BattleGear(source);
            // The center is captured once, so the rings stay put even if the source creature
            // moves.
            this.center_ = source.Position;
            this.source_ = source;
        }

        #region IGameObjectGenerator Members

        void IGameObjectGenerator.Update(GameTime gameTime)
        {
            // interval_ starts at zero, so the first ring goes off on the first update with
            // positive elapsed time.
            interval_ = interval_ - gameTime.ElapsedGameTime;

            if (interval_ < TimeSpan.Zero)
            {
                PlaceExplosives();
                interval_ = new TimeSpan(0, 0, 0, 0, intervalDuration_);

                // PlaceExplosives has already increased counter_, so this becomes true right after
                // the third ring is placed.
                if (counter_ == passes_)
                {
                    Manager.RemoveGenerator(this);
                }
            }
        }

        private void PlaceExplosives()
        {                       
            counter_++;
            // Ring n holds 3n explosives at radius 75n: 3 at 75, then 6 at 150, then 9 at 225, for
            // 18 in all.
            int amount = counter_ * 3;

            for (int i = 1; i <= amount; i++)
            {
                // The angle runs from 1 to amount steps, so the last explosive sits at 2π, the
                // same spot as angle 0, and the spacing stays even. Angles are measured from +Y
                // toward +X.
                float angle = (MathHelper.TwoPi / amount) * i;
                Vector2 direction = new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle));
                Vector2 position = center_ + direction * counter_ * 75.0f;
                battleGear_.PlaceExplosive(position, source_, 250, 150, 1, false, 1);
            }
        }

        void IGameObjectGenerator.SetNumberOfPlayers(int n)
        {            
        }

        void IGameObjectGenerator.WaveStarted(int waveNumber)
        {
        }

        void IGameObjectGenerator.WaveFinishedSpawning(int waveNumber)
        {
        }

        void IGameObjectGenerator.Initialize()
        {
        }
        #endregion
    }
}
