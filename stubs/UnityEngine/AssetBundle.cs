// Stands in for the Unity engine's AssetBundle. No bundle data can be read here, so every bundle
// is empty and loads nothing.
using System;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            return new AssetBundleCreateRequest(new AssetBundle());
        }

        public Object Load(string name) { return null; }
        public Object Load(string name, Type type) { return null; }
        public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest(); }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
