// Stands in for the Unity engine's Handheld: there is nothing to vibrate.
namespace UnityEngine
{
    public sealed class Handheld
    {
        public static void Vibrate() { }
    }
}
