/*
 * Checks the pet. PetPace blends timed load readings into a load value, a gait that resists
 * flipping back and a calm timer that leads to sleep. PetWalk moves the pet across a room width,
 * sends it to a food bowl and picks its action from the distance and the pace. PetWalk takes a
 * seeded Random, so the positions repeat between runs.
 */
using GarneTo.Core;

namespace GarneTo.Core.Tests;

public class PetTests
{
    [Fact]
    public void Pace_changes_gait_only_past_the_slack_and_sleeps_after_a_calm_stretch()
    {
        var pace = new PetPace();
        // A reading as long as the memory replaces the load outright.
        pace.Feed(0.12, PetPace.Memory);
        Assert.Equal(PetGait.Sitting, pace.Gait);
        // 0.08 keeps it walking and 0.43 keeps it running, yet 0.3 drops running to walking, so
        // leaving a gait needs a bigger change than entering it.
        pace.Feed(0.2, PetPace.Memory);
        Assert.Equal(PetGait.Walking, pace.Gait);
        pace.Feed(0.08, PetPace.Memory);
        Assert.Equal(PetGait.Walking, pace.Gait);
        pace.Feed(0.9, PetPace.Memory);
        Assert.Equal(PetGait.Running, pace.Gait);
        pace.Feed(0.43, PetPace.Memory);
        Assert.Equal(PetGait.Running, pace.Gait);
        pace.Feed(0.3, PetPace.Memory);
        Assert.Equal(PetGait.Walking, pace.Gait);

        // A short reading moves the load only its share of the way.
        pace.Feed(5, 1);
        Assert.Equal(0.3 + 0.7 / 6, pace.Load, 9);

        // Thirty calm seconds sit the pet down, fifty put it to sleep, and a busy reading resets
        // the calm timer to zero.
        pace.Feed(0, 30);
        Assert.Equal(PetGait.Sitting, pace.Gait);
        Assert.False(pace.IsAsleep);
        pace.Feed(0, 20);
        Assert.True(pace.IsAsleep);
        pace.Feed(0.9, 10);
        Assert.Equal(0, pace.CalmFor);
    }

    [Fact]
    public void Fed_pet_goes_to_the_bowl_eats_then_rests_before_walking_on()
    {
        const double room = 1000;
        // Seed 7 makes the first wander step repeatable, and it lands in the middle half of the
        // room.
        var walk = new PetWalk(new Random(7));
        var pace = new PetPace();
        pace.Feed(0.2, PetPace.Memory);
        walk.Step(0.1, room, new PetPace());
        Assert.InRange(walk.Position, 250, 750);

        // The bowl goes at 120 in a 1000-wide room. The pet starts to its right, so it faces left,
        // runs while farther than a quarter of the room away, walks when nearer, then eats until
        // the bowl is gone.
        walk.Feed(room);
        Assert.Equal(120, walk.Bowl);
        var seen = new List<PetAction>();
        for (var i = 0; i < 600 && walk.Bowl is not null; i++)
        {
            var before = walk.Position;
            walk.Step(0.1, room, pace);
            if (walk.Action != PetAction.Eating)
            {
                Assert.Equal(Math.Abs(before - 120) > room * 0.25 ? PetAction.Running : PetAction.Walking, walk.Action);
                Assert.True(walk.FacesLeft);
            }
            if (seen.Count == 0 || seen[^1] != walk.Action) seen.Add(walk.Action);
        }
        Assert.Null(walk.Bowl);
        Assert.Equal([PetAction.Running, PetAction.Walking, PetAction.Eating], seen);
        Assert.Equal(120, walk.Position);

        // Two seconds of rest, then off on a walk again.
        walk.Step(1, room, pace);
        Assert.Equal(PetAction.Sitting, walk.Action);
        walk.Step(1.1, room, pace);
        walk.Step(0.1, room, pace);
        Assert.Equal(PetAction.Walking, walk.Action);
    }
}
