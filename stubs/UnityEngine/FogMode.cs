// Stands in for the Unity engine's FogMode.
namespace UnityEngine
{
    public enum FogMode
    {
        ExponentialSquared = 3
    }
}
