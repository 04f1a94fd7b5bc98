// Stands in for the Unity engine's Gyroscope: it only remembers whether it is on.
namespace UnityEngine
{
    public sealed class Gyroscope
    {
        public bool enabled { get; set; }
    }
}
