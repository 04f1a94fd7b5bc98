// Stands in for the Unity engine's Physics: no physics runs, so the layer settings change nothing.
namespace UnityEngine
{
    public sealed class Physics
    {
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }
    }
}
