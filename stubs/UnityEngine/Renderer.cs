// Stands in for the Unity engine's Renderer: it holds its settings and draws nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        bool ownMaterial;

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }
        public Material sharedMaterial { get; set; }

        // As in Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = true;
            }
        }

        // No mesh is measured: the bounds are an empty box at the object's position.
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
}
