// Stands in for the Unity engine's WWW. There is no network: every request is done at once,
// with an error and no data, except a file:// URL of a local file, which gives its bytes and an
// (empty) bundle.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : null;
            if (path != null && File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
                assetBundle = new AssetBundle();
            }
            else
            {
                error = "No network: cannot reach " + url;
            }
        }

        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public Texture2D texture { get { return null; } }
        public AssetBundle assetBundle { get; private set; }

        public void Dispose() { }
    }
}
