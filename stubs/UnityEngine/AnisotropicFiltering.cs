// Stands in for the Unity engine's AnisotropicFiltering.
namespace UnityEngine
{
    public enum AnisotropicFiltering
    {
        Disable,
        Enable
    }
}
