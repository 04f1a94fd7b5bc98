// Stands in for the Unity engine's RenderSettings.
namespace UnityEngine
{
    public sealed class RenderSettings
    {
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
    }
}
