using System.Collections;
using UnityEngine;

public static class SceneHelper
{
    public static IEnumerator LoadSceneAdditive(string sceneName)
    {
        yield return Application.LoadLevelAdditiveAsync(sceneName);
    }

    /// <summary>
    /// Unity cannot unload a scene, so an additive scene is removed by destroying its root object,
    /// which carries the scene's name. Nothing happens when it is not loaded.
    /// </summary>
    public static void UnloadScene(string sceneName)
    {
        GameObject root = GameObject.Find(sceneName);
        if (root != null)
        {
            Object.Destroy(root);
        }
    }
}
