// Stands in for the Unity engine's AudioListener: the volume is kept, nothing is heard.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
