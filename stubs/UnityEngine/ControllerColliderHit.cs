// Stands in for the Unity engine's ControllerColliderHit. No physics runs, so none is ever made.
namespace UnityEngine
{
    public class ControllerColliderHit
    {
        public GameObject gameObject { get; internal set; }
    }
}
