// Stands in for the Unity engine's AssetBundleRequest: done at once, with nothing loaded.
namespace UnityEngine
{
    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get { return null; } }
    }
}
