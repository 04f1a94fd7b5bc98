// Stands in for the Unity engine's RenderTextureFormat.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32
    }
}
