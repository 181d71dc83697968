/*
 * Plays the hashless water through the host: the wave a click starts and its particle counts over
 * time, and the ring that PerturbationAtPoint raises on the grid.
 */
using UnityEngine;
using Xunit;

public class WaterParticlesNoHashTests
{
    [Fact]
    public void Fire1MakesAWaveWhoseParticlesSplitAndDieAfterLifeTime()
    {
        var water = Program.BuildScene("WaterParticlesNoHash");

        Program.Click(water, 0, 0);
        // The click frame ends at 0.02 s with one wave of 16 particles, matching initialParticles.
        Assert.Equal(new[] { "# wave particles: 16", "# waves: 1" }, Host.Hud(water));

        Program.PlayFrames(water, 34); // 0.70 s: past the first split, at 0.66 s
        Assert.Equal(new[] { "# wave particles: 48", "# waves: 1" }, Host.Hud(water));

        Program.PlayFrames(water, 125); // 3.20 s: past the lifeTime of 3 s
        Assert.Equal(new[] { "# wave particles: 0", "# waves: 0" }, Host.Hud(water));
    }

    [Fact]
    public void TheHeightfieldRisesOnTheRingAndStaysFlatFarFromIt()
    {
        var water = Program.BuildScene("WaterParticlesNoHash");
        water.GetComponent<WaterParticlesNoHash>().PerturbationAtPoint(new Vector3(10, 0, 10), 1.5f, 2, 4);

        Program.PlayFrames(water, 25); // 0.5 s at a velocity of 4: the ring's radius is 2

        var vertices = water.GetComponent<MeshFilter>().mesh.vertices;
        // Vertex index is u + 41 v: (12, 10) and (10, 8) lie 2 from the centre (10, 10), on the
        // ring, while (30, 10), 20 away, stays flat.
        Assert.True(vertices[12 + 10 * 41].y > 1);
        Assert.True(vertices[10 + 8 * 41].y > 1);
        Assert.Equal(0, vertices[30 + 10 * 41].y);
    }
}
