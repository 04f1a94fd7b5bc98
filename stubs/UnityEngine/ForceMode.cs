// Stands in for the Unity engine's ForceMode.
namespace UnityEngine
{
    public enum ForceMode
    {
        Acceleration = 5
    }
}
