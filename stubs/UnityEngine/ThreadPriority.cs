// Stands in for the Unity engine's ThreadPriority.
namespace UnityEngine
{
    public enum ThreadPriority
    {
        High
    }
}
