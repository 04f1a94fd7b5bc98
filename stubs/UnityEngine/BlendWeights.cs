// Stands in for the Unity engine's BlendWeights.
namespace UnityEngine
{
    public enum BlendWeights
    {
        OneBone = 1,
        TwoBones = 2,
        FourBones = 4
    }
}
