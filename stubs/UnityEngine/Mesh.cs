// Stands in for Unity's engine: a mesh and the components that hold and would draw it. Nothing is
// rendered, so the render hints do nothing.
namespace UnityEngine
{
    public class Mesh
    {
        public string name;
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector2[] uv;
        public int[] triangles;

        /// <summary>
        /// Normals stay as given; Unity recomputes them.
        /// </summary>
        public void RecalculateNormals()
        {
        }

        public void MarkDynamic()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Material
    {
    }
}
