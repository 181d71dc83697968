/*
 * Checks that the hash finds an item near a query point, refuses to add the same item at the same
 * point twice, and holds nothing after Clear.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SpatialHashTests
{
    [Fact]
    public void QueryFindsWhatWasAddedNearThePointUntilClear()
    {
        var hash = new SpatialHash<string>(1024, 2);
        var found = new List<string>();

        Assert.True(hash.Add(new Vector3(5, 0, 5), "near"));
        Assert.False(hash.Add(new Vector3(5, 0, 5), "near"));
        hash.Add(new Vector3(30, 0, 5), "far");
        // far lies 24 units from the query point, well past radius 2.
        hash.Query(new Vector3(6, 0, 5), 2, found.Add);
        Assert.Equal(new[] { "near" }, found);

        found.Clear();
        hash.Clear();
        hash.Query(new Vector3(6, 0, 5), 2, found.Add);
        Assert.Empty(found);
    }
}
