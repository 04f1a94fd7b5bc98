// Stands in for the Unity engine's CharacterController: Move moves the transform and meets nothing.
namespace UnityEngine
{
    public sealed class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position = transform.position + motion;
            return CollisionFlags.None;
        }
    }
}
