/*
 * Builds a flat grid mesh of numDivsX by numDivsY cells that spans width along local x and height
 * along local z, and lets callers displace each vertex by an offset. Awake computes the strides,
 * builds the mesh and attaches a filter and renderer to show it. SetOffset and ForEach only store
 * offsets and mark the grid dirty. The next Update adds every offset to the untouched base
 * vertices and re-uploads them. Offsets use the flat index x + y * strideX.
 */
using UnityEngine;
using System;

public class Heightfield : MonoBehaviour
{
    public float width, height;
    public int numDivsX, numDivsY;
    public Material material;
    /// <summary>
    /// Receives a vertex's world position and returns the new offset for that vertex; ForEach uses
    /// it.
    /// </summary>
    public delegate Vector3 ForEachDelegate(Vector3 position);

    /// <summary>
    /// Vertices per row and per column, one more than the cell counts; strideX turns (x, y) into a
    /// flat index.
    /// </summary>
    private int strideX, strideY;
    /// <summary>
    /// Any offset change sets this and Update clears it, so several changes in one frame cost a
    /// single mesh rebuild.
    /// </summary>
    private bool isDirty;
    private Mesh mesh;
    /// <summary>
    /// The undisplaced base grid, kept so that offsets replace earlier ones rather than add up.
    /// </summary>
    private Vector3[] vertices;
    private Vector3[] offsets;
    private Vector2[] texCoords;

    void Awake()
    {
        // The strides must be set before GenerateMesh, which sizes every array from them. numDivsX
        // and numDivsY must be positive, or the divisions there give non-finite positions.
        strideX = numDivsX + 1;
        strideY = numDivsY + 1;
        GenerateMesh();
        GenerateComponents();
    }

    void OnDrawGizmos()
    {
        var p0 = transform.position;
        var p1 = transform.position + transform.right * width;
        var p2 = transform.position + transform.right * width + transform.forward * height;
        var p3 = transform.position + transform.forward * height;
        Gizmos.DrawLine(p0, p1);
        Gizmos.DrawLine(p1, p2);
        Gizmos.DrawLine(p2, p3);
        Gizmos.DrawLine(p3, p0);
    }

    public void SetOffset(int x, int y, Vector3 offset)
    {
        // Example: numDivsX = 4 gives strideX = 5, so vertex (2, 3) is index 2 + 3 * 5 = 17.
        SetOffset(x + y * strideX, offset);
    }

    public void SetOffset(int index, Vector3 offset)
    {
        offsets[index] = offset;
        isDirty = true;
    }

    public Vector3 GetOffset(int x, int y)
    {
        return GetOffset(x + y * strideX);
    }

    public Vector3 GetOffset(int index)
    {
        return offsets[index];
    }

    public void ForEach(ForEachDelegate callback)
    {
        isDirty = true;

        for (int i = 0; i < vertices.Length; i++)
        {
            // The callback's result overwrites the offset. The callback is given the world
            // position of the undisplaced vertex, so earlier offsets do not feed into it.
            offsets[i] = callback(transform.position + vertices[i]);
        }
    }

    public void Update()
    {
        if (isDirty)
        {
            UpdateMesh();
            isDirty = false;
        }
    }

    private void GenerateMesh()
    {
        mesh = new Mesh();
        mesh.name = "_GeneratedMesh";

        var positions = new Vector3[strideX * strideY];
        offsets = new Vector3[strideX * strideY];
        var texcoords = new Vector2[strideX * strideY];

        for (int v = 0; v <= numDivsY; v++)
        {
            for (int u = 0; u <= numDivsX; u++)
            {
                int index = u + v * strideX;
                var position = new Vector3(width * u / numDivsX, 0, height * v / numDivsY);
                var texcoord = new Vector2((float)u / numDivsX, (float)v / numDivsY);
                positions[index] = position;
                texcoords[index] = texcoord;
            }
        }

        // Each cell gets two triangles, six indices. For cell (u, v), j = 6 * (u + v * numDivsX)
        // walks the array one cell at a time.
        var triangles = new int[6 * numDivsX * numDivsY];

        for (int v = 0; v < numDivsY; v++)
        {
            for (int u = 0; u < numDivsX; u++)
            {
                int j = 6 * (u + v * numDivsX);
                // The first triangle uses corners (u,v), (u,v+1) and (u+1,v). The second uses
                // (u+1,v), (u,v+1) and (u+1,v+1), so the two share the diagonal.
                triangles[j + 0] = u + v * strideX;
                triangles[j + 1] = u + (v+1) * strideX;
                triangles[j + 2] = (u+1) + (v) * strideX;
                triangles[j + 3] = (u+1) + (v) * strideX;
                triangles[j + 4] = u + (v+1) * strideX;
                triangles[j + 5] = (u+1) + (v+1) * strideX;
            }
        }

        mesh.vertices = positions;
        mesh.normals = positions;
        mesh.uv = texcoords;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        // Marks the mesh for frequent vertex rewrites, as UpdateMesh does.
        mesh.MarkDynamic();

        // The same positions array becomes the base grid. UpdateMesh copies it before adding
        // offsets, so it is never altered.
        vertices = positions;
        texCoords = texcoords;
    }

    private void GenerateComponents()
    {
        var meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.mesh = mesh;

        var meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.material = material;
    }

    private void UpdateMesh()
    {
        // Offsets are added to a fresh copy, so each rebuild displaces from the flat grid. Normals
        // are then recomputed for shading.
        var new_vertices = new Vector3[vertices.Length];
        Array.Copy(vertices, new_vertices, new_vertices.Length);

        for (int i = 0; i < offsets.Length; i++)
        {
            new_vertices[i] += offsets[i];
        }

        mesh.vertices = new_vertices;
        mesh.RecalculateNormals();
    }
}
