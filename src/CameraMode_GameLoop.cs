/*
 * Camera mode for play, which places the main camera cameraDistance out on z above the player's x
 * and y, looking straight back at z 0. Begin starts a blend from the current main pose over
 * maxBlendTime, ending at the FOV from GetIdealGameFOV. Update only moves the target each frame,
 * leaving source and timer alone. The camera therefore eases toward the moving player first and
 * then follows it exactly.
 */
using UnityEngine;

public class CameraMode_GameLoop : LogicMode
{
    public override void Begin(int prevMode)
    {
        // slerp/blend camera to target location
        Player player = MonoSingleton<GameController>.Instance.GetPlayer();
        if (player == null)
        {
            // With no player, the blend stays as the previous mode left it.
            return;
        }

        // set camera to default position
        Vector3 endP1Target = player.transform.position;
        if (MonoSingleton<GameController>.Instance.Settings.Controls == GameSettings.ControlMode.Swipe)
        {
            // Swipe controls shift the view, e.g. a player at (3,10) with offset (0,-8,0) targets
            // x 3, y 2.
            endP1Target += MonoSingleton<CameraController>.Instance.swipeControlOffset;
        }

        float maxBlendTime = MonoSingleton<CameraController>.Instance.maxBlendTime;
        
        var distFar = MonoSingleton<CameraController>.Instance.cameraDistance;
        float endFOV = MonoSingleton<CameraController>.Instance.GetIdealGameFOV();
                
        Camera camera = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Main);
        
        CameraBlend blend = MonoSingleton<CameraController>.Instance.GetBlend();
        blend.sourceP1 = camera.gameObject.transform.position;
        blend.sourceP2 = blend.sourceP1 + (camera.gameObject.transform.forward * distFar);
        blend.sourceFOV = camera.fieldOfView;
        // With cameraDistance 25 this gives (x, y, 25) looking at (x, y, 0), whatever the player's
        // own z.
        blend.targetP1 = new Vector3(endP1Target.x, endP1Target.y, distFar);
        blend.targetP2 = new Vector3(endP1Target.x, endP1Target.y, 0.0f);
        blend.targetFOV = endFOV;
        blend.timer = 0.0f;
        blend.maxTime = maxBlendTime;
    }

    public override void Update()
    {
        Player player = MonoSingleton<GameController>.Instance.GetPlayer();
        if (player == null)
        {
            return;
        }

        // set camera to default position
        Vector3 endP1Target = player.transform.position;
        if (MonoSingleton<GameController>.Instance.Settings.Controls == GameSettings.ControlMode.Swipe)
        {
            endP1Target += MonoSingleton<CameraController>.Instance.swipeControlOffset;
        }
    
        float distFar = MonoSingleton<CameraController>.Instance.cameraDistance;
        CameraBlend blend = MonoSingleton<CameraController>.Instance.GetBlend();
        // Same target as Begin, set again every frame so the camera tracks the player.
        blend.targetP1 = new Vector3(endP1Target.x, endP1Target.y, distFar);
        blend.targetP2 = new Vector3(endP1Target.x, endP1Target.y, 0.0f);
    }

    public override void End(int nextMode)
    {
    }
}
