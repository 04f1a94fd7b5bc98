namespace ZALVATIA {
  /// <summary>
  /// Random numbers in [min, max); as with Unity's Random.Range, the int max is never returned.
  /// </summary>
  public static class Rand {
    static readonly System.Random random = new System.Random();

    public static float RandomFloat(float min, float max) {
      return min + (float)random.NextDouble() * (max - min);
    }

    public static int RandomInt(int max) {
      return random.Next(max);
    }

    public static int RandomInt(int min, int max) {
      return random.Next(min, max);
    }
  }
}
