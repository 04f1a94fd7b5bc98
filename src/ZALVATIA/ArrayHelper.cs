using System;

namespace ZALVATIA {
  public static class ArrayHelper {
    /// <summary>
    /// Replaces the array with a copy that lacks the element at index.
    /// </summary>
    public static void RemoveAt<T>(ref T[] array, int index) {
      T[] result = new T[array.Length - 1];
      Array.Copy(array, 0, result, 0, index);
      Array.Copy(array, index + 1, result, index, result.Length - index);
      array = result;
    }
  }
}
