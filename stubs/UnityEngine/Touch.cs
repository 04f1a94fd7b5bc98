// Stands in for the Unity engine's Touch: one finger on the screen, as the host reports it.
namespace UnityEngine
{
    public struct Touch
    {
        public Touch(Vector2 position, TouchPhase phase)
        {
            this.position = position;
            this.phase = phase;
        }

        public Vector2 position { get; private set; }
        public TouchPhase phase { get; internal set; }
    }
}
