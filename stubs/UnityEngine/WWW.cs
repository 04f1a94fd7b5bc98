// Stands in for the Unity engine's WWW. There is no network: every request is done at once,
// with an error and no data.
using System;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        public WWW(string url)
        {
            error = "No network: cannot reach " + url;
        }

        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public byte[] bytes { get { return null; } }
        public Texture2D texture { get { return null; } }
        public AssetBundle assetBundle { get { return null; } }

        public void Dispose() { }
    }
}
