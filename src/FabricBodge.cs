/*
 * Pauses every Fabric AudioComponent on this object and its children when the app is paused, and
 * unpauses them on resume.
 */
using UnityEngine;
using ExtensionMethods;

public class FabricBodge : MonoBehaviour {
    void OnApplicationPause (bool pauseStatus)
    {
        if (pauseStatus) {
            // The components are looked up on each pause and on each resume, so the set reflects
            // the hierarchy at that moment.
            Fabric.AudioComponent[] comps = GetComponentsInChildren<Fabric.AudioComponent>();
            foreach (var c in comps) 
            {
                c.Pause(true);
            }
        } else {
            Fabric.AudioComponent[] comps = GetComponentsInChildren<Fabric.AudioComponent>();
            foreach (var c in comps) 
            {
                c.Pause(false);
            }
        }
    }
}
