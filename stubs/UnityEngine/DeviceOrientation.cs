// Stands in for the Unity engine's DeviceOrientation.
namespace UnityEngine
{
    public enum DeviceOrientation
    {
        Portrait
    }
}
