/*
 * Camera mode for the scorecard, which uses the scorecard camera's pose. From GameLoop, source and
 * target are both that pose with the timer at its end, so the camera cuts there. From any other
 * mode it blends from the main camera over maxBlendTime. The FOV target is 60 in both cases.
 */
using UnityEngine;

public class CameraMode_Scorecard : LogicMode
{
    public override void Begin(int prevMode)
    {
        float maxBlend = MonoSingleton<CameraController>.Instance.maxBlendTime;
        float distFront = MonoSingleton<CameraController>.Instance.cameraDistance;

        Camera cameraMain = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Main);
        Camera cameraScorecard = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Scorecard);
        CameraBlend blend = MonoSingleton<CameraController>.Instance.GetBlend();

        CameraController.CameraMode cmode = (CameraController.CameraMode)prevMode;
        switch (cmode)
        {
            case CameraController.CameraMode.GameLoop:
                // restart effect
                blend.sourceP1 = cameraScorecard.transform.position;
                blend.sourceP2 = blend.sourceP1 + (cameraScorecard.transform.forward * distFront);
                // The source FOV is the main camera's, but since the blend is already complete,
                // the target of 60 is what gets applied.
                blend.sourceFOV = cameraMain.fieldOfView;
                blend.targetP1 = blend.sourceP1;
                blend.targetP2 = blend.sourceP2;
                blend.targetFOV = 60.0f;
                blend.timer = blend.maxTime = maxBlend;
                break;

            default:
                blend.sourceP1 = cameraMain.gameObject.transform.position;
                blend.sourceP2 = blend.sourceP1 + (cameraMain.gameObject.transform.forward * distFront);
                blend.sourceFOV = cameraMain.fieldOfView;
                blend.targetP1 = cameraScorecard.transform.position;
                blend.targetP2 = blend.targetP1 + (cameraScorecard.transform.forward * distFront);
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
