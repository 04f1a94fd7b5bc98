// Stands in for the Unity engine's Caching: there is no download cache to clean.
namespace UnityEngine
{
    public sealed class Caching
    {
        public static bool CleanCache() { return true; }
    }
}
