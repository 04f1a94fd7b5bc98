// Stands in for the Unity engine's TextMesh: it holds its text and draws nothing.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }
}
