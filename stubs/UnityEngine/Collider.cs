// Stands in for the Unity engine's Collider: no physics runs, so it touches nothing.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
