/*
 * Unit tests pin down engine rules by building small scenes and checking the results: radius,
 * nearest, box and push queries over creature lists, damage and death, wave time shifting and
 * sorting, and animation frame stepping with callbacks. Make builds test creatures with a fixed 10
 * life, and Step gives an elapsed time for each animation update. The class is in the Playfield
 * collection, so xUnit never runs it alongside other tests in that collection while the damage
 * test swaps the static GameObject.CreaturesAround list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TorteNor;
using TorteNor.WaveControl;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// Engine rules of TorteNor: collision queries, damage and death, wave editing and animation.
    /// Runs with the playfield tests, since damage spheres read the static creature lists.
    /// </summary>
    [Collection("Playfield")]
    public class TorteNorTests
    {
        #region Helpers

        /// <summary>
        /// Records every creature passed to KilledCreature, so a test can count how often a kill
        /// was credited.
        /// </summary>
        private class Killer : CreatureBase
        {
            public List<CreatureBase> Kills = new List<CreatureBase>();

            public override void KilledCreature(CreatureBase creature)
            {
                Kills.Add(creature);
            }
        }

        private static CreatureBase Make(float x, float y, Team team, int width = 20)
        {
            CreatureBase c = new CreatureBase();
            // The damage test shows these attributes start with 10 life: 10 - 0 - 4 leaves 6.
            c.Attributes = new Attributes(0, 1, 10, 1, 1);
            c.Team = team;
            c.Position = new Vector2(x, y);
            c.BoundingBox = new Rectangle(0, 0, width, width);
            return c;
        }

        private static GameTime Step(int ms)
        {
            // Total time stays zero. Each call gives only an elapsed span, which is what the
            // animation updates advance by.
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));
        }

        #endregion

        #region CollisionDetection

        [Fact]
        public void RadiusQueryCountsHalfTheWidthAndFiltersByTeam()
        {
            CreatureBase hero = Make(55, 0, Team.Heroes);      // 55 < 50 + 10
            CreatureBase zombie = Make(0, 30, Team.Zombies);
            CreatureBase far = Make(60, 0, Team.Zombies);      // 60 is not < 60
            List<CreatureBase> all = new List<CreatureBase> { hero, zombie, far };
            List<CreatureBase> found;
            List<float> distances;

            // The distances list returns centre distances (55 and 30), even though reach counts
            // half the width.
            all.GetCreaturesInRadius(Vector2.Zero, 50, out found, out distances);
            Assert.Equal(new[] { hero, zombie }, found);
            Assert.Equal(new[] { 55f, 30f }, distances);

            all.GetCreaturesInRadius(Vector2.Zero, 50, out found, out distances, Team.Zombies);
            Assert.Equal(new[] { zombie }, found);

            zombie.Attributes.Flying = true;
            // Passing true leaves out the now flying zombie. CountTeamMembers then shows the list
            // itself still holds both zombies.
            all.GetCreaturesInRadius(Vector2.Zero, 50, out found, out distances, Team.None, true);
            Assert.Equal(new[] { hero }, found);
            Assert.Equal(2, all.CountTeamMembers(Team.Zombies));
        }

        [Fact]
        public void NearestCreatureIsTheClosestInsideTheMaximum()
        {
            CreatureBase a = Make(30, 0, Team.Zombies);
            CreatureBase b = Make(0, 20, Team.Zombies);
            List<CreatureBase> all = new List<CreatureBase> { a, b };
            float distance;

            // Unlike the radius query, this one adds no half-width. With a maximum of 20, b at
            // exactly 20 is not strictly closer, so the result is null and the distance stays at
            // float.MaxValue.
            Assert.Same(b, all.GetNearestCreature(Vector2.Zero, 100, out distance));
            Assert.Equal(20f, distance);
            Assert.Null(all.GetNearestCreature(Vector2.Zero, 20, out distance));
            Assert.Equal(float.MaxValue, distance);
        }

        [Fact]
        public void BoxQueriesSkipTheAskerAndLookAtTheTargetPosition()
        {
            CreatureBase asker = Make(0, 0, Team.Heroes);
            CreatureBase other = Make(15, 0, Team.Zombies);
            // Both 20-wide boxes overlap at 15 apart. The asker overlaps itself too, but only the
            // other creature is returned.
            Assert.Same(other, new List<CreatureBase> { asker, other }.GetCreatureInBoundingBox(asker, false));

            GameObjectPool<Projectile> pool = new GameObjectPool<Projectile>(2);
            GameObjectManager<Projectile> manager = new GameObjectManager<Projectile>(pool, "sheet");
            GameObject stone = pool.GetFreeObject();
            stone.IsBlocking = true;
            stone.BoundingBox = new Rectangle(0, 0, 20, 20);
            GameObject mover = pool.GetFreeObject();
            mover.Position = new Vector2(100, 0);
            mover.BoundingBox = new Rectangle(0, 0, 20, 20);

            // The mover sits at 100 but is tested at the target position (15,0), where its box
            // overlaps the blocking stone. At (100,50) nothing overlaps.
            Assert.Same(stone, manager.GetCollidingGameObject(mover, new Vector2(15, 0)));
            Assert.Null(manager.GetCollidingGameObject(mover, new Vector2(100, 50)));
        }

        [Fact]
        public void PushAwayMovesMobileCreaturesInRangeByAFixedDistance()
        {
            CreatureBase near = Make(10, 0, Team.Zombies);
            CreatureBase tower = Make(0, 10, Team.Zombies);
            tower.IsStationary = true;
            CreatureBase centre = Make(0, 0, Team.Heroes);
            CreatureBase far = Make(200, 0, Team.Heroes);

            // Near, 10 away, moves 25 further out along its direction from the centre and lands at
            // 35. The stationary tower stays put, as does far at 200, outside radius 50. Centre
            // sits on the origin, has no direction to move in, and also stays put.
            new List<CreatureBase> { near, tower, centre, far }.PushCreaturesAway(Vector2.Zero, 50, 25);

            Assert.Equal(new Vector2(35, 0), near.Position);
            Assert.Equal(new Vector2(0, 10), tower.Position);
            Assert.Equal(Vector2.Zero, centre.Position);
            Assert.Equal(new Vector2(200, 0), far.Position);
        }

        #endregion

        #region Damage and death

        [Fact]
        public void LethalDamageMakesTheVictimDieAndCreditsTheKillerOnce()
        {
            Killer killer = new Killer();
            CreatureBase victim = Make(0, 0, Team.Zombies);

            victim.TakeDamage(killer, 0, Vector2.UnitX);
            // Zero damage changes nothing, and 4 leaves the victim Idle at 6 life.
            victim.TakeDamage(killer, 4, Vector2.UnitX);
            Assert.Equal(6f, victim.Attributes.Life);
            Assert.Equal(CreatureState.Idle, victim.State);

            victim.TakeDamage(killer, 6, Vector2.UnitX);
            // The first 6 brings life to 0 and starts Dying. The second hit on a dying victim
            // neither drives life below 0 nor credits the killer again.
            victim.TakeDamage(killer, 6, Vector2.UnitX);

            Assert.Equal(CreatureState.Dying, victim.State);
            Assert.Equal(0f, victim.Attributes.Life);
            Assert.Equal(new[] { victim }, killer.Kills);
            Assert.False(victim.CanMove());

            CreatureBase unowned = Make(0, 0, Team.Heroes);
            // A null attacker still kills, and no kill callback is needed.
            unowned.TakeDamage(null, 50, Vector2.Zero);
            Assert.Equal(CreatureState.Dying, unowned.State);
        }

        [Fact]
        public void SquaredFalloffSparesCreaturesBeyondTheRadius()
        {
            // Both overlap the square area; only the first has its centre inside the radius.
            CreatureBase inside = Make(50, 0, Team.Zombies);
            CreatureBase beyond = Make(130, 0, Team.Zombies, 80);
            inside.Attributes.Life = beyond.Attributes.Life = 1000;
            // The sphere reads its targets from this static list, which is why the class belongs
            // to the Playfield collection.
            GameObject.CreaturesAround = new List<CreatureBase> { inside, beyond };
            DamageSphere sphere = new DamageSphere { Radius = 100, Damage = 100, DamageAttenuation = AttenuationType.Squared };

            sphere.DealDamage(Vector2.Zero, Vector2.UnitX);

            // At half the radius, squared falloff takes 25 of the 100 damage.
            Assert.Equal(975f, inside.Attributes.Life);
            Assert.Equal(1000f, beyond.Attributes.Life);
        }

        #endregion

        #region Waves

        private static SubWave Sub(int id, int timePoint)
        {
            return new SubWave { Id = id, TimePoint = timePoint, Amount = 2, Repetitions = 1, Interval = 5 };
        }

        [Fact]
        public void ShiftMovesOpenSubWavesFromTheTimePointAndSortOrdersByTime()
        {
            Wave wave = new Wave();
            wave.SubWaves.Add(Sub(0, 30));
            wave.SubWaves.Add(Sub(1, 10));
            wave.SubWaves.Add(Sub(2, 20));
            wave.SubWaves.Add(Sub(3, 25));
            wave.SubWaves[3].Finished = true;

            // Only open sub-waves at or after time 20 move by 100: 30 goes to 130 and 20 goes to
            // 120. Time 10 is earlier, and the finished one at 25 is skipped.
            wave.ShiftSubWaves(20, 100);
            Assert.Equal(new[] { 130, 10, 120, 25 }, wave.SubWaves.ConvertAll(s => s.TimePoint));

            wave.SortSubWaves();
            // Sorting by time point gives 10, 25, 120, 130, which puts the ids in the order 1, 3,
            // 2, 0.
            Assert.Equal(new[] { 1, 3, 2, 0 }, wave.SubWaves.ConvertAll(s => s.Id));
        }

        #endregion

        #region Animation

        [Fact]
        public void AnimationStepsFramesAndFiresCallbacksOnce()
        {
            Animation animation = new Animation { FrameCount = 3, FrameDuration = 100, FrameOffset = 2, Duration = 500 };
            int hits = 0;
            bool finished = false;
            animation.FrameCallbacks.Add(3, a => hits++);
            animation.CallbackFunction = a => finished = true;

            // The drawn frame is FrameOffset plus the index: at 50 ms it is 2 + 0.
            animation.Update(Step(50));
            Assert.Equal(2, animation.CurrentFrame);
            animation.Update(Step(60));
            // At 110 ms the animation enters index 1 (frame 3) and the keyed callback runs.
            // Staying in that frame at 120 ms does not run it again.
            animation.Update(Step(10));
            Assert.Equal(3, animation.CurrentFrame);
            Assert.Equal(1, hits);
            animation.Update(Step(200));
            Assert.Equal(2, animation.CurrentFrame);   // 320 ms wraps to the first frame
            Assert.False(finished);

            // At 520 ms the 500 ms duration has run out, so CallbackFunction runs and Finished is
            // set. The jump from 320 ms passes index 1 again and hits is still 1.
            animation.Update(Step(200));
            Assert.True(finished && animation.Finished);
            Assert.Equal(1, hits);

            Animation copy = new Animation(animation);
            // The copy constructor does not carry over either callback.
            Assert.Null(copy.CallbackFunction);
            Assert.Empty(copy.FrameCallbacks);

            // A frame shift moves the drawn frame, not the frame the callback is keyed to.
            Animation shifted = new Animation { FrameCount = 2, FrameDuration = 100 };
            int shiftedHits = 0;
            shifted.FrameCallbacks.Add(1, a => shiftedHits++);
            shifted.SetConstantFrameShift(4);
            shifted.Update(Step(150));
            shifted.Update(Step(10));
            // At 150 ms the index is 1 and the callback keyed to 1 runs, while the frame drawn is
            // 1 + 4 = 5.
            Assert.Equal(5, shifted.CurrentFrame);
            Assert.Equal(1, shiftedHits);
        }

        #endregion
    }
}
