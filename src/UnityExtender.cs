using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

internal class UnityExtender : MonoBehaviour {
    private static UnityExtender _instance;
    public static UnityExtender Instance {
        get {
            if (_instance == null) {
                _instance = new GameObject("UnityExtender", typeof(UnityExtender)).GetComponent<UnityExtender>();
                _instance.gameObject.hideFlags = HideFlags.HideAndDontSave;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Calls step once per frame with eased progress over duration seconds; progress is clamped, so
    /// the last call always gets exactly 1.
    /// </summary>
    public static IEnumerator Step(float duration, Action<float> step) {
        float progress = 0;
        while (progress < 1) {
            progress = Mathf.Clamp01(progress + Time.deltaTime / duration);
            step(Mathf.SmoothStep(0, 1, progress));
            yield return null;
        }
    }
}
