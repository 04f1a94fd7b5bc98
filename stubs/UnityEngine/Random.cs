// Stands in for the Unity engine's Random.
namespace UnityEngine
{
    public sealed class Random
    {
        static readonly System.Random generator = new System.Random();

        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }
    }
}
