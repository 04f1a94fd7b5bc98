// Stands in for the Unity engine's Mesh: it holds its arrays and draws nothing.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public Vector2[] uv2 { get; set; }
        public Color[] colors { get; set; }
        public int[] triangles { get; set; }

        public void Clear()
        {
            vertices = null;
            uv = null;
            uv2 = null;
            colors = null;
            triangles = null;
        }

        public void MarkDynamic() { }
    }
}
