/*
 * Shared blend state: source and target camera position, look-at point and FOV, plus timing.
 */
using UnityEngine;

public class CameraBlend
{
    public float timer;
    public float maxTime;
    
    public Vector3 sourceP1;
    public Vector3 sourceP2;
    public float sourceFOV;
    
    public Vector3 targetP1;
    public Vector3 targetP2;
    public float targetFOV;
}
