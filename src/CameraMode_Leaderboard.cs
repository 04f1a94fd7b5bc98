/*
 * Prepares the camera controller's shared blend to move from the main camera to the leaderboard
 * camera. Each camera is described by two points and a field of view, and the blend timeline takes
 * its limit from the controller.
 */
using UnityEngine;

public class CameraMode_Leaderboard : LogicMode
{
	public override void Begin (int prevMode)
	{
		Camera sourceCamera = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Main);
		Camera targetCamera = MonoSingleton<CameraController>.Instance.GetCameraByType(CameraController.CameraType.Leaderboard);

		float maxTime = MonoSingleton<CameraController>.Instance.maxBlendTime;
		float cameraDistance = MonoSingleton<CameraController>.Instance.cameraDistance;

		CameraBlend blend = MonoSingleton<CameraController>.Instance.GetBlend();

		// Set up source
		blend.sourceP1 = sourceCamera.gameObject.transform.position;
		// The second point lies cameraDistance along the camera's forward axis: a camera at
		// (0,0,0) facing +z with a distance of 10 gives (0,0,10).
		blend.sourceP2 = blend.sourceP1 + sourceCamera.gameObject.transform.forward * cameraDistance;
		blend.sourceFOV = sourceCamera.fieldOfView;

		// Set up target
		blend.targetP1 = targetCamera.transform.position;
		blend.targetP2 = blend.targetP1 + targetCamera.transform.forward * cameraDistance;
		// The target field of view is fixed at 60 rather than read from the leaderboard camera.
		blend.targetFOV = 60.0f;

		// Set up timeline
		blend.timer = 0f;
		blend.maxTime = maxTime;
	}

	/// <summary>
	/// Update and End are empty, so all of this mode's work happens once in Begin.
	/// </summary>
	public override void Update ()
	{
	}

	public override void End (int nextMode)
	{
	}
}
