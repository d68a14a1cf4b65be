using System;
using TorteNor;
using AlroZa.Creatures;
using AlroZa.ScreenComponents;
using Microsoft.Xna.Framework;
using AlroZa.Creatures.Specials;
using Microsoft.Xna.Framework.Audio;
using MiroDor;

namespace AlroZa.Generators
{
    /// <summary>
    /// a generator that generates little explosives placed in a radius around its place of origin
    /// </summary>
    class PowerBomb: IGameObjectGenerator
    {
        BattleGear battleGear_;
        int intervalDuration_ = 50;
        int maxBombs_ = 10;
        Creature source_;
        /// <summary>
        /// Starts at TimeSpan.Zero, so the first Update that reports elapsed time places a bomb at
        /// once.
        /// </summary>
        TimeSpan interval_;
        int bombCounter_;

        Vector2 center_;
        float radius_ = 150;
        float stepSize_ ;

        /// <summary>
        /// a generator for power bombs
        /// bombs are being placed around a center in discrete points
        /// </summary>
        /// <param name="source">the bomb's source</param>
        public PowerBomb(Creature source)
        { 
            battleGear_ = new BattleGear(source);
            // The center is captured once here, so the ring stays where the source stood even if
            // the source moves.
            center_ = source.Position ;

            // 2π / 10 gives about 0.628 rad (36°) between bomb positions.
            stepSize_= MathHelper.TwoPi  / maxBombs_;
            source_ = source;
        }

        /// <summary>
        /// game cycle update
        /// </summary>
        /// <param name="gameTime"></param>
        void IGameObjectGenerator.Update(GameTime gameTime)
        {
            interval_ -= gameTime.ElapsedGameTime;
            if (interval_ < TimeSpan.Zero)
            {
                PlaceExplosive();
                interval_ = new TimeSpan(0, 0, 0, 0, intervalDuration_);
            }

            // Exact equality works because PlaceExplosive adds one per call and this check runs
            // after every call.
            if (bombCounter_ == maxBombs_)
                Manager.RemoveGenerator(this);
        }

        void PlaceExplosive()
        {
            // The counter is incremented before the angle is computed, so the angles run 36° to
            // 360°, never 0°.
            bombCounter_++;

            float product = 1f;
            double angle = bombCounter_ * stepSize_;

            // Sin gives x and Cos gives y, so an angle of 0 points along +y.
            Vector2 dir = new Vector2((float)Math.Sin(angle), (float)(Math.Cos(angle)));

            // go from center in both directions via circle
            Vector2 p1 = center_ + dir *  radius_ * product;
            Vector2 p2 = center_ - dir *  radius_ * product;

            // A bomb lands on the near side 70% of the time and on the opposite point of the
            // circle otherwise.
            if (MiroDor.BpRandom.GetRandomDouble() < 0.7)
                battleGear_.PlaceExplosive(p1, source_, 250, 150, 1, false, 2);
            else
                battleGear_.PlaceExplosive(p2, source_, 250, 150, 1, false, 3);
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

        public GenericGameObjectManager Manager { get; set; }
    }
}
