/*
 * Checks the heightfield that Program.BuildScene gives, a 40 by 20 area with 40 by 20 divisions:
 * the mesh Awake builds, one offset reaching exactly one vertex on Update, and ForEach storing
 * offsets computed from world positions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HeightfieldTests
{
    [Fact]
    public void AwakeBuildsTheGridMeshWithItsFilterAndRenderer()
    {
        var water = Program.BuildScene("WaterParticles");
        var vertices = water.GetComponent<MeshFilter>().mesh.vertices;

        // Vertices run row by row, 41 to a row, so index u + 41 v holds (u, 0, v) at spacing 1,
        // and the last one is the far corner (40, 0, 20).
        Assert.Equal(41 * 21, vertices.Length);
        Assert.Equal(new Vector3(1, 0, 0), vertices[1]);
        Assert.Equal(new Vector3(0, 0, 1), vertices[41]);
        Assert.Equal(new Vector3(40, 0, 20), vertices[41 * 21 - 1]);
        Assert.Same(water.GetComponent<Heightfield>().material, water.GetComponent<MeshRenderer>().material);
    }

    [Fact]
    public void SetOffsetMovesThatVertexAndNoOtherOnUpdate()
    {
        var water = Program.BuildScene("WaterParticles");
        var heightfield = water.GetComponent<Heightfield>();

        heightfield.SetOffset(3, 2, new Vector3(0, 1, 0));
        water.SendMessage("Update");

        var vertices = water.GetComponent<MeshFilter>().mesh.vertices;
        Assert.Equal(new Vector3(3, 1, 2), vertices[3 + 2 * 41]);
        Assert.Single(vertices, vertex => vertex.y != 0);
        Assert.Equal(new Vector3(0, 1, 0), heightfield.GetOffset(3 + 2 * 41));
    }

    [Fact]
    public void ForEachStoresWhatTheCallbackReturnsForEachWorldPosition()
    {
        var water = Program.BuildScene("WaterParticles");
        var heightfield = water.GetComponent<Heightfield>();
        water.transform.position = new Vector3(100, 0, 0);

        heightfield.ForEach(position => new Vector3(0, position.x + position.z, 0));

        // With the object moved to x = 100, vertex (3, 2) sits at world (103, 0, 2), so the
        // callback gives it height 105.
        Assert.Equal(new Vector3(0, 103 + 2, 0), heightfield.GetOffset(3, 2));
    }
}
