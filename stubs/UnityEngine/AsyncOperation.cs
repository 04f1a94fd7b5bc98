// Stands in for the Unity engine's AsyncOperation. Nothing loads in the background here, so every
// operation is done when it is made.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
    }
}
