// Stands in for the Unity engine's Rigidbody: it keeps a velocity and is not simulated.
namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // An acceleration changes the velocity over this step.
            velocity = velocity + force * Time.deltaTime;
        }
    }
}
