/*
 * Plays WaterParticles through the host: where a click starts its wave, the ring of height it
 * spreads, its return from the z = 0 edge, and its loss past the x edges.
 */
using UnityEngine;
using Xunit;

public class WaterParticlesTests
{
    [Fact]
    public void AClickStartsAWaveWhereTheMouseRayHits()
    {
        var water = Program.BuildScene("WaterParticles");
        var waves = water.GetComponent<WaterParticles>();

        // The stub camera looks straight down from y = 30, so screen point (20, 10) hits the
        // ground at world (20, 0, 10).
        Program.Click(water, 20, 10);
        Assert.Equal(new[] { "# wave particles: 16", "# waves: 1" }, Host.Hud(water));

        Program.PlayFrames(water, 25); // 0.5 s after the click at a velocity of 4: the ring's radius is 2
        foreach (var onRing in new[] { new Vector3(22, 0, 10), new Vector3(18, 0, 10), new Vector3(20, 0, 12), new Vector3(20, 0, 8) })
        {
            Assert.True(waves.OffsetAt(onRing).y > 1);
        }
        // Points 3.5 out on either side along x should match to three decimals, since the ring is
        // symmetric about its centre.
        Assert.Equal(waves.OffsetAt(new Vector3(23.5f, 0, 10)).y, waves.OffsetAt(new Vector3(16.5f, 0, 10)).y, 3);
        Assert.Equal(Vector3.zero, waves.OffsetAt(new Vector3(30, 0, 10)));

        Program.PlayFrames(water, 10); // 0.7 s: past the first split, at 0.64 s
        Assert.Equal(new[] { "# wave particles: 48", "# waves: 1" }, Host.Hud(water));
    }

    [Fact]
    public void AWaveNextToTheZEdgeComesBackFromIt()
    {
        var water = Program.BuildScene("WaterParticles");
        var waves = water.GetComponent<WaterParticles>();

        Program.Click(water, 20, 2);
        Program.PlayFrames(water, 49); // the ring's radius is 4: its near side went to z = -2 and back to z = 2

        Assert.True(waves.OffsetAt(new Vector3(20, 0, 2)).y > 1);
        // z = -2 lies off the grid, whose z runs from 0 to 20, and the test expects no height
        // there.
        Assert.Equal(Vector3.zero, waves.OffsetAt(new Vector3(20, 0, -2)));
    }

    [Fact]
    public void AClickPastTheXEdgesLeavesNoWaveAfterOneStep()
    {
        var water = Program.BuildScene("WaterParticles");

        // Screen x = 200 hits world x = 200, far past the grid's x range of 0 to 40.
        Program.Click(water, 200, 10);
        Program.PlayFrames(water, 1);

        Assert.Equal(new[] { "# wave particles: 0", "# waves: 0" }, Host.Hud(water));
    }
}
