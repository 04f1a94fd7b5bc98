// Stands in for the Unity engine's YieldInstruction: the base of what a coroutine may wait for.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
