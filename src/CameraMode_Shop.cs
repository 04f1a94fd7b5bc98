/*
 * Camera mode for the shop, which uses the shop camera's pose with FOV 60. Coming from GameLoop,
 * the camera cuts straight to that pose. From other modes it blends from the main camera's current
 * pose, quickly when leaving the zoomed shop view and over maxBlendTime otherwise.
 */
using UnityEngine;

public class CameraMode_Shop : LogicMode
{
    public override void Begin(int prevMode)
    {
        float distFront = MonoSingleton<CameraController>.Instance.cameraDistance;

        Camera cameraMain = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Main);
        Camera cameraShop = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Shop);
        
        CameraBlend blend = MonoSingleton<CameraController>.Instance.GetBlend();

        CameraController.CameraMode previousMode = (CameraController.CameraMode)prevMode;
        switch (previousMode)
        {
            case CameraController.CameraMode.GameLoop:
                {
                    // restart effect
                    blend.sourceP1 = cameraMain.gameObject.transform.position;
                    blend.sourceP2 = blend.sourceP1 + (cameraMain.gameObject.transform.forward * distFront);
                    blend.sourceFOV = cameraMain.fieldOfView;
                    blend.targetP1 = cameraShop.transform.position;
                    blend.targetP2 = blend.targetP1 + (cameraShop.transform.forward * distFront);
                    blend.targetFOV = 60.0f;
                    blend.timer = 0.0f;
                    // Setting the timer to maxTime replaces the zero above, so the blend is
                    // complete on the next update and the camera jumps to the shop pose.
                    blend.timer = blend.maxTime = MonoSingleton<CameraController>.Instance.maxBlendTime;
                }
                break;

            default:
            {
                blend.sourceP1 = cameraMain.gameObject.transform.position;
                blend.sourceP2 = blend.sourceP1 + (cameraMain.gameObject.transform.forward * distFront);
                blend.sourceFOV = cameraMain.fieldOfView;
                blend.targetP1 = cameraShop.transform.position;
                blend.targetP2 = blend.targetP1 + (cameraShop.transform.forward * distFront);
                blend.targetFOV = 60.0f;
                blend.timer = 0.0f;
                // Zooming back out from ShopZoomed uses shopZoomedBlendTime, 0.1 seconds by
                // default, instead of the full blend.
                blend.maxTime = (previousMode == CameraController.CameraMode.ShopZoomed) ? MonoSingleton<CameraController>.Instance.shopZoomedBlendTime : MonoSingleton<CameraController>.Instance.maxBlendTime;
                }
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
