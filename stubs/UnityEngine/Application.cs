// Stands in for the Unity engine's Application, as on an Android device with no network. No scene
// exists, so loading a level loads nothing and logs that it is missing. The host or a test sets
// persistentDataPath, and a test may make the network reachable.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string persistentDataPath { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static bool genuineCheckAvailable { get { return true; } }
        public static bool genuine { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            Debug.LogWarning("Level '" + levelName + "' couldn't be loaded because it has not been added to the build settings.");
            return new AsyncOperation();
        }

        // No browser: the address is logged.
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit() { HeadlessPlayer.Quit(); }
    }
}
