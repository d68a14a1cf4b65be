using System;
using Microsoft.Xna.Framework;
using TorteNor;
using AlroZa.Creatures;
using Xunit;

namespace AlroZa.Tests
{
    /// <summary>
    /// Runs alone: it loads the game data and uses the playfield's static managers.
    /// </summary>
    [CollectionDefinition("Playfield", DisableParallelization = true)]
    public class PlayfieldCollection
    {
    }

    /// <summary>
    /// A killed creature ends Dead and switched off, so the creature manager drops it and a wave can clear.
    /// </summary>
    [Collection("Playfield")]
    public class CreatureLifecycleTests
    {
        [Fact]
        public void AKilledZombieEndsDeadAndLeavesTheField()
        {
            GameFixture.SetupPlayfield();
            Creature zombie = Playfield.CreatureManager.CreateCreature(1, Team.Zombies, 1, 1, 1, new Vector2(500, 500));
            Assert.Equal(1, Playfield.CreatureManager.Creatures.CountTeamMembers(Team.Zombies));

            zombie.Kill();
            Assert.Equal(CreatureState.Dying, zombie.State);

            Playfield.CreatureManager.Update(new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(16)));

            Assert.Equal(CreatureState.Dead, zombie.State);
            Assert.False(zombie.Active);
            Assert.Empty(Playfield.CreatureManager.Creatures);
            Assert.Empty(Playfield.CreatureManager.TeamMembers[Team.Zombies]);
        }
    }
}
