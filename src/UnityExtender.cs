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
    /// Calls Step once per frame with eased progress over T seconds; P is clamped, so the last call
    /// always gets exactly 1.
    /// </summary>
    public static IEnumerator Step(float T, Action<float> Step) {
        float P = 0;
        while (P < 1) {
            P = Mathf.Clamp01(P + Time.deltaTime / T);
            Step(Mathf.SmoothStep(0, 1, P));
            yield return null;
        }
    }
}
