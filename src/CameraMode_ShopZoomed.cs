/*
 * Camera mode for a shop close-up, which blends from the main camera's current pose to the shop
 * camera's pose moved by shopZoomOffset. It keeps the shop camera's facing and lasts
 * shopZoomedBlendTime.
 */
using UnityEngine;

public class CameraMode_ShopZoomed : LogicMode
{
    public override void Begin(int prevMode)
    {
        float distFront = MonoSingleton<CameraController>.Instance.cameraDistance;
        
        Vector3 offset = MonoSingleton<CameraController>.Instance.shopZoomOffset;

        Camera cameraMain = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Main);
        Camera cameraShop = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Shop);
        CameraBlend blend = MonoSingleton<CameraController>.Instance.GetBlend();

        blend.sourceP1 = cameraMain.gameObject.transform.position;
        blend.sourceP2 = blend.sourceP1 + (cameraMain.gameObject.transform.forward * distFront);
        blend.sourceFOV = cameraMain.fieldOfView;
        // The offset is in the shop camera's own axes; the default (0, 0.75, 3.75) moves 0.75 up
        // and 3.75 forward.
        blend.targetP1 = cameraShop.transform.position + (offset.x * cameraShop.transform.right) + (offset.y * cameraShop.transform.up) + (offset.z * cameraShop.transform.forward);
        blend.targetP2 = blend.targetP1 + (cameraShop.transform.forward * distFront);
        blend.targetFOV = 60.0f;
        blend.timer = 0.0f;
        blend.maxTime = MonoSingleton<CameraController>.Instance.shopZoomedBlendTime;
    }

    public override void Update()
    {
    }

    public override void End(int nextMode)
    {
    }
}
