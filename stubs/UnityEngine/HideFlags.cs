// Stands in for the Unity engine's HideFlags.
namespace UnityEngine
{
    public enum HideFlags
    {
        HideAndDontSave = 61
    }
}
