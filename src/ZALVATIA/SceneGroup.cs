using System.Collections;
using UnityEngine;

namespace ZALVATIA {
  /// <summary>
  /// A list of scenes that load additively, one after another. Loaded is set once all are in.
  /// </summary>
  public class SceneGroup : MonoBehaviour {
    private string[] sceneList;
    private bool loaded = false;

    public bool Loaded {
      get { return loaded; }
    }

    public void CreateSceneList(string[] scenes) {
      sceneList = scenes;
    }

    /// <summary>
    /// The group's object may be inactive, so the loading runs on the scene manager.
    /// </summary>
    public void LoadAsync() {
      SceneManager.Instance.StartCoroutine(Load());
    }

    private IEnumerator Load() {
      for (int i = 0; i < sceneList.Length; i++) {
        yield return Application.LoadLevelAdditiveAsync(sceneList[i]);
      }
      loaded = true;
    }
  }
}
