/*
 * Camera mode for the front end, which aims the main camera with the title camera's pose. Entering
 * from None or GameLoop sets source and target both to the title pose with the timer already at
 * its end, so the camera jumps there at once. From any other mode it blends from the main camera's
 * current pose over maxBlendTime. The look-at point is cameraDistance along the title camera's
 * forward, and the field of view ends at 60.
 */
using UnityEngine;

public class CameraMode_FrontEnd : LogicMode
{
    public override void Begin(int prevMode)
    {
        float maxBlend = MonoSingleton<CameraController>.Instance.maxBlendTime;
        float distFront = MonoSingleton<CameraController>.Instance.cameraDistance;

        Camera cameraMain = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Main);
        Camera cameraTitle = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Title);
        CameraBlend blend = MonoSingleton<CameraController>.Instance.GetBlend();

        switch ((CameraController.CameraMode)prevMode)
        {
            case CameraController.CameraMode.None:
                blend.sourceP1 = cameraTitle.transform.position;
                blend.sourceP2 = blend.sourceP1 + (cameraTitle.transform.forward * distFront);
                blend.sourceFOV = 60.0f;
                blend.targetP1 = blend.sourceP1;
                blend.targetP2 = blend.sourceP2;
                blend.targetFOV = blend.sourceFOV;
                // A timer equal to maxTime gives a blend of 1, so the next UpdateBlending applies
                // the pose with no transition.
                blend.timer = blend.maxTime = maxBlend;
                break;

            case CameraController.CameraMode.GameLoop:
                // restart
                blend.sourceP1 = cameraTitle.transform.position;
                blend.sourceP2 = blend.sourceP1 + (cameraTitle.transform.forward * distFront);
                blend.sourceFOV = 60.0f;
                blend.targetP1 = blend.sourceP1;
                blend.targetP2 = blend.sourceP2;
                blend.targetFOV = blend.sourceFOV;
                blend.timer = blend.maxTime = maxBlend;
                break;

            default:
                
                // The source is the main camera's live pose, so the blend starts from wherever the
                // camera is.
                blend.sourceP1 = cameraMain.gameObject.transform.position;
                blend.sourceP2 = blend.sourceP1 + (cameraMain.gameObject.transform.forward * distFront);
                blend.sourceFOV = cameraMain.fieldOfView;
                blend.targetP1 = cameraTitle.transform.position;
                blend.targetP2 = blend.targetP1 + (cameraTitle.transform.forward * distFront);
                blend.targetFOV = 60.0f;
                blend.timer = 0.0f;
                blend.maxTime = maxBlend;
                break;
        }
    }

    public override void Update()
    {
    }

    public override void End(int nextMode)
    {
    }
}
