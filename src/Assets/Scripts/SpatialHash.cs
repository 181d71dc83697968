/*
 * Sorts values into buckets by the grid cell of a 3D key, so nearby values can be found without
 * scanning all of them. A key's position is divided by gridSize into integer cell coordinates.
 * Those are hashed with three multipliers and folded into one of numBuckets HashSets. Query walks
 * every cell of the cube around a point and passes each value in the matching buckets to a
 * callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpatialHash<T>
{
    public delegate void QueryEnumerator(T value);

    public int numBuckets;
    public float gridSize;
    /// <summary>
    /// Changing these after values are added sends later lookups to different buckets than the ones
    /// the values are stored in.
    /// </summary>
    public int HashPrime1 = 73856093;
    public int HashPrime2 = 19349663;
    public int HashPrime3 = 83492791;

    private HashSet<T>[] buckets;

    public SpatialHash(int numBuckets, float gridSize)
    {
        this.numBuckets = numBuckets;
        this.gridSize = gridSize;
        this.buckets = new HashSet<T>[numBuckets];
        for (int i = 0; i < numBuckets; i++)
        {
            buckets[i] = new HashSet<T>();
        }
    }

    public void Clear()
    {
        foreach (var bucket in buckets)
        {
            // The bucket sets are emptied but kept, so the hash can be refilled without
            // reallocating.
            bucket.Clear();
        }
    }

    public bool Add(Vector3 key, T value)
    {
        int h = GetBucketIndex(key);
        // Returns false when the value is already in that bucket. A value added under two keys
        // that land in different buckets is stored twice.
        return buckets[h].Add(value);
    }

    public void Query(Vector3 point, float extents, QueryEnumerator enumerator)
    {
        int minX, minY, minZ, maxX, maxY, maxZ;
        GetGridCoordinates(point - Vector3.one * extents, out minX, out minY, out minZ);
        GetGridCoordinates(point + Vector3.one * extents, out maxX, out maxY, out maxZ);

        // Distinct cells can share a bucket, so a value may be reported more than once or from
        // outside the cube. Callers need their own distance test.
        for (int z = minZ; z <= maxZ; z++)
            for (int y = minY; y <= maxY; y++)
                for (int x = minX; x <= maxX; x++)
                    foreach (var value in buckets[GetBucketIndex(x, y, z)])
                        enumerator(value);
    }

    private void GetGridCoordinates(Vector3 point, out int dx, out int dy, out int dz)
    {
        dx = (int)(point.x / gridSize);
        dy = (int)(point.y / gridSize);
        dz = (int)(point.z / gridSize);
    }

    private int GetHashCode(Vector3 point)
    {
        int x, y, z;
        GetGridCoordinates(point, out x, out y, out z);
        return GetHashCode(x, y, z);
    }

    private int GetHashCode(int dx, int dy, int dz)
    {
        // In the default unchecked context, integer overflow wraps here and still gives a usable
        // hash.
        return dx * HashPrime1 + dy * HashPrime2 + dz * HashPrime3;
    }

    private int GetBucketIndex(Vector3 point)
    {
        int x, y, z;
        GetGridCoordinates(point, out x, out y, out z);
        return GetBucketIndex(x, y, z);
    }

    private int GetBucketIndex(int dx, int dy, int dz)
    {
        return GetBucketIndex(GetHashCode(dx, dy, dz));
    }

    private int GetBucketIndex(int hashCode)
    {
        // Negative hashes are made positive first: with numBuckets 10, a hash of -7 becomes 17 %
        // 10 = 7.
        return ((hashCode >= 0 ? hashCode : numBuckets - hashCode) % numBuckets);
    }
}
