// Stands in for the Unity engine's Resources. Load reads a file from the folder "Resources" beside
// the running program; the path has no extension, as in Unity, and the file comes as a TextAsset.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(file);
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(folder)) return null;
            foreach (string found in Directory.GetFiles(folder, Path.GetFileName(file) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(found) != Path.GetFileName(file)) continue;
                TextAsset asset = new TextAsset(File.ReadAllBytes(found));
                asset.name = Path.GetFileName(file);
                return asset;
            }
            return null;
        }

        // Inactive objects too.
        public static Object[] FindObjectsOfTypeAll(Type type) { return HeadlessPlayer.Find(type, true); }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])HeadlessPlayer.Find(typeof(T), true); }

        public static void UnloadAsset(Object assetToUnload) { }
    }
}
