// Stands in for the Unity engine's TextureFormat.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24
    }
}
