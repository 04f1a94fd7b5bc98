// Stands in for the Unity engine's QualitySettings: the settings are stored and change nothing.
namespace UnityEngine
{
    public sealed class QualitySettings
    {
        public static string[] names { get { return new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }

        /// <summary>
        /// Does nothing in this stub; Unity switches to that level, and the settings below change
        /// with it.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }

        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static int pixelLightCount { get; set; }
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static bool softVegetation { get; set; }
        public static ShadowProjection shadowProjection { get; set; }
        public static int shadowCascades { get; set; }
        public static float shadowDistance { get; set; }
        public static BlendWeights blendWeights { get; set; }
        public static float lodBias { get; set; }
        public static int maximumLODLevel { get; set; }
        public static int particleRaycastBudget { get; set; }
    }
}
