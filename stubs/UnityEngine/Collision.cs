// Stands in for the Unity engine's Collision. No physics runs, so none is ever made.
namespace UnityEngine
{
    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }
}
