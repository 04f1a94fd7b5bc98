// Stands in for the Unity engine's Screen: a size the host may set (a 640x960 portrait phone
// unless it does).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 960;
        public static int sleepTimeout { get; set; }
    }
}
