// Stands in for the Unity engine's ParticleSystem: it holds its settings and emits nothing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
        public float startLifetime { get; set; }
    }
}
