/*
 * Camera mode for settings: whatever the previous mode, it blends from the main camera's current
 * pose to the settings camera's pose, with FOV 60 over maxBlendTime.
 */
using UnityEngine;

public class CameraMode_Settings : LogicMode
{
    public override void Begin(int prevMode)
    {
        float maxBlend = MonoSingleton<CameraController>.Instance.maxBlendTime;
        float distFront = MonoSingleton<CameraController>.Instance.cameraDistance;

        Camera cameraMain = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Main);
        Camera cameraSettings = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Settings);
        CameraBlend blend = MonoSingleton<CameraController>.Instance.GetBlend();

        {
            // There is no branch on prevMode; every entry blends from the current pose.
            blend.sourceP1 = cameraMain.gameObject.transform.position;
            blend.sourceP2 = blend.sourceP1 + (cameraMain.gameObject.transform.forward * distFront);
            blend.sourceFOV = cameraMain.fieldOfView;
            blend.targetP1 = cameraSettings.transform.position;
            blend.targetP2 = blend.targetP1 + (cameraSettings.transform.forward * distFront);
            blend.targetFOV = 60.0f;
            blend.timer = 0.0f;
            blend.maxTime = maxBlend;
        }
    }

    public override void Update()
    {
    }

    public override void End(int nextMode)
    {
    }
}
