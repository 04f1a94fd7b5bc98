/*
 * Forwards share requests to the assigned Diffusion component, whose eventReceiver Start points at
 * this object; OnCompleted and OnCancelled only log the outcome.
 */
using System.Xml.Serialization;
using UnityEngine;

public sealed class ZALVATIADiffusion : MonoSingletonAuto<ZALVATIADiffusion>
{
    public Diffusion diffusion;

    void Start()
    {
        // The diffusion field must be assigned before Start runs, or this line throws.
        diffusion.eventReceiver = gameObject;
    }

    public void ShareImage(string message, string path)
    {
        diffusion.Share(message, path);
    }

    void OnCompleted(DiffusionPlatform platform)
    {
        Debug.Log("Shared on " + platform);
    }

    void OnCancelled()
    {
        Debug.Log("User cancelled!");
    }
}
