// Stands in for the Unity engine's RuntimePlatform.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXWebPlayer,
        WindowsWebPlayer,
        Android,
        FlashPlayer,
        WP8Player
    }
}
