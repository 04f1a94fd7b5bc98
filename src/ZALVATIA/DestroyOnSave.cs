using UnityEngine;

namespace ZALVATIA {
  /// <summary>
  /// Marks an object that is built at run time and is not kept when the scene is saved.
  /// </summary>
  public class DestroyOnSave : MonoBehaviour {
  }
}
