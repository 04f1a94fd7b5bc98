/*
 * Idle mode that does nothing, so the blend state carries on unchanged.
 */
using UnityEngine;

public class CameraMode_None : LogicMode
{
    public override void Begin(int prevMode)
    {
    }

    public override void Update()
    {
    }

    public override void End(int nextMode)
    {
    }
}
