using UnityEngine;

namespace ZALVATIA {
  [PrefabLinkNotSerializable]
  [ExecuteInEditMode]
  public sealed class PrefabInstanceID : MonoBehaviour {
    //reference to the link that this instance is from
    public PrefabLink prefabLink;

    /// <summary>
    /// Drops the link when destroyed, the same as ReleaseObjectReferences.
    /// </summary>
    public void OnDestroy() {
      prefabLink = null;
    }

    internal void ReleaseObjectReferences() {
      prefabLink = null;
    }
  }
}
