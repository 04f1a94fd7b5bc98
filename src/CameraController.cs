/*
 * Owns the game's cameras and moves the main camera along a blend from a source pose to a target
 * pose. Each frame, LateUpdate first runs the current camera mode, which fills the shared
 * CameraBlend on entry and may retarget it every frame. UpdateBlending then interpolates position,
 * look-at point and field of view, adds an optional fading shake, and applies the result to the
 * main camera. Modes are chosen through the static SetMode, which forwards an integer to the logic
 * controller. The other cameras serve as reference poses and are disabled at start if active.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CameraController : MonoSingleton<CameraController>
{
    public Camera mainCamera;
    public Camera titleCamera;
    public Camera scorecardCamera;
    public Camera settingsCamera;
    public Camera shopCamera;
    public Camera leaderboardCamera;
    public Camera bragCamera;

    /// <summary>
    /// Seconds for a normal mode-to-mode blend.
    /// </summary>
    public float maxBlendTime = 1.0f;
    /// <summary>
    /// Distance along a camera's forward used to build its look-at point; the game loop also uses
    /// it as the camera's z.
    /// </summary>
    public float cameraDistance = 25.0f;
    public Vector3 swipeControlOffset = new Vector3(0.0f, -8.0f, 0.0f);
    public Vector3 shopZoomOffset = new Vector3(0.0f, 0.75f, 3.75f);
    public float shopZoomedBlendTime = 0.1f;
	
	//-------------------------------------------------------------------------
	
	public enum CameraMode
	{
		None = 0,
		FrontEnd,
		GameLoop,
		Scorecard,
		Settings,
		Shop,
		ShopZoomed,
		Leaderboard
	}
	
	//-------------------------------------------------------------------------

    public float cameraTiltOffset = 0.0f;

    private LogicControllerBase logicController = new LogicControllerBase();
    private bool initialised = false;
    private CameraBlend cameraBlend = new CameraBlend();

    private Dictionary<CameraType, Camera> allCameras;

    public enum CameraType
    {
        Main,
        Title,
        Scorecard,
        Settings,
        Shop,
        Leaderboard
    };
	
	//-------------------------------------------------------------------------
	
	// Use this for initialization
	private void Start()
	{
        Initialise();
	}
	
    //-------------------------------------------------------------------------

	private void LateUpdate()
	{
        // The mode update runs first, so any retargeting this frame shows in the pose applied
        // below.
        logicController.UpdateController();
        
        UpdateBlending();
	}

    //---------------------------------------------------------------

    public static void SetMode(CameraMode mode)
    {
        // The call is ignored when no valid instance exists; GetMode returns None in that case.
        if (MonoSingleton<CameraController>.ValidInstance(false))
        {
            MonoSingleton<CameraController>.Instance.logicController.SetLogicMode((int)mode);
        }
    }
    
    //---------------------------------------------------------------

    public static CameraMode GetMode()
    {
        if (MonoSingleton<CameraController>.ValidInstance(false))
        {
            return (CameraMode)MonoSingleton<CameraController>.Instance.logicController.GetLogicMode();
        }

        return CameraMode.None;
    }
    
    //---------------------------------------------------------------

    private void RegisterLogicModes()
    {
        // Keys are the CameraMode values cast to int, which matches what SetMode and GetMode pass.
        logicController.RegisterLogicMode((int)CameraMode.None,       new CameraMode_None());
        logicController.RegisterLogicMode((int)CameraMode.FrontEnd,   new CameraMode_FrontEnd());
        logicController.RegisterLogicMode((int)CameraMode.GameLoop,   new CameraMode_GameLoop());
        logicController.RegisterLogicMode((int)CameraMode.Scorecard,  new CameraMode_Scorecard());
        logicController.RegisterLogicMode((int)CameraMode.Settings,   new CameraMode_Settings());
        logicController.RegisterLogicMode((int)CameraMode.Shop,       new CameraMode_Shop());
        logicController.RegisterLogicMode((int)CameraMode.ShopZoomed, new CameraMode_ShopZoomed());
        logicController.RegisterLogicMode((int)CameraMode.Leaderboard, new CameraMode_Leaderboard());
    }

    //---------------------------------------------------------------

    public void Initialise()
    {
        // Guarded so that Start and any earlier caller initialise only once.
        if (initialised)
        {
            return;
        }
        initialised = true;

        RegisterLogicModes();
        logicController.SetLogicMode((int)CameraMode.None);

        allCameras = new Dictionary<CameraType, Camera>();
        // Only the main camera stays enabled; modes read the others' transforms as target poses.
        InitialiseCamera(mainCamera, CameraType.Main, true);
        InitialiseCamera(titleCamera, CameraType.Title, false);
        InitialiseCamera(scorecardCamera, CameraType.Scorecard, false);
        InitialiseCamera(settingsCamera, CameraType.Settings, false);
        InitialiseCamera(shopCamera, CameraType.Shop, false);
        InitialiseCamera(leaderboardCamera, CameraType.Leaderboard, false);
    }

    //---------------------------------------------------------------
    
    private void InitialiseCamera(Camera camera, CameraType cameraType, bool isActive)
    {
        // A missing camera is not registered, so GetCameraByType returns null for it.
        if (camera == null)
        {
            // invalid camera
            return;
        }
                
        allCameras[cameraType] = camera;
        
        // Only an active camera is switched; an inactive one, the main camera included, stays as
        // it is.
        if (camera.gameObject.activeSelf)
        {
            camera.gameObject.SetActive(isActive);
        }
    }
    
	//-------------------------------------------------------------------------
    
    public Camera GetCameraByType(CameraType cameraType)
    {
        // Returns null before Initialise or for a type that was never registered.
        if (allCameras == null)
        {
            return null;
        }
        Camera result = null;
        bool ok = allCameras.TryGetValue(cameraType, out result);
        if (ok)
        {
            return result;
        }
        return null;
    }

    //-------------------------------------------------------------------------

    public CameraBlend GetBlend()
    {
        return cameraBlend;
    }

    //-------------------------------------------------------------------------

    public void UpdateBlending()
    {
        if (mainCamera == null)
        {
            return;
        }

        // The timer is clamped to 0..maxTime, so once the blend ends the camera sits exactly at
        // the target.
        cameraBlend.timer += Time.deltaTime;
        cameraBlend.timer = ZALVATIA.Math.Limit(cameraBlend.timer, 0.0f, cameraBlend.maxTime);

        // Fraction through the blend, e.g. a timer of 0.25 with maxTime 1 gives 0.25; maxTime 0
        // gives 0, which keeps the source pose.
        float blend = (cameraBlend.maxTime == 0.0f) ? 0.0f : (cameraBlend.timer / cameraBlend.maxTime);
        
        Vector3 p1 = Vector3.Lerp(cameraBlend.sourceP1, cameraBlend.targetP1, blend);
        Vector3 p2 = Vector3.Lerp(cameraBlend.sourceP2, cameraBlend.targetP2, blend);
        float fov = Mathf.Lerp(cameraBlend.sourceFOV, cameraBlend.targetFOV, blend);
        
        // Shake time counts down only while the game is not paused.
        if (!MonoSingleton<GameController>.Instance.PauseState && cameraShakeTimer > 0.0f)
        {
            // camera shake
            cameraShakeTimer = Mathf.Max(cameraShakeTimer - Time.deltaTime, 0.0f);
            // Linear fade: with magnitude 0.5 and duration 1.5, 0.75 seconds remaining gives 0.25
            // units.
            float amount = cameraShakeMagnitude * (cameraShakeTimer / cameraShakeDuration);
            float xoffset = ZALVATIA.Rand.RandomFloat(-1.0f, 1.0f) * amount;
            float yoffset = ZALVATIA.Rand.RandomFloat(-1.0f, 1.0f) * amount;
            float zoffset = ZALVATIA.Rand.RandomFloat(-1.0f, 1.0f) * amount;
            // The same offset goes on both position and look-at point, so the camera jolts without
            // changing direction.
            p1 += new Vector3(xoffset, yoffset, zoffset);
            p2 += new Vector3(xoffset, yoffset, zoffset);
        }

        mainCamera.gameObject.transform.position = p1;
        // The aim is rebuilt from the look-at point each frame, so no rotation is stored.
        mainCamera.gameObject.transform.LookAt(p2);
        mainCamera.fieldOfView = fov;
    }
    
    public float cameraShakeMagnitude = 0.5f;
    public float cameraShakeDuration = 1.5f;
    
    private float cameraShakeTimer = 0.0f;
    
    public void ActivateCameraShake(bool active)
    {
        if (active)
        {
            // Restarts the full duration and vibrates the device.
            cameraShakeTimer = cameraShakeDuration;
            Handheld.Vibrate();
        }
        else
        {
            cameraShakeTimer = 0.0f;
        }
    }
    
    public float GetIdealGameFOV()
    {
        float resultFOV = 60.0f;

        float ratioThin = 16.0f / 9.0f; // 1.7778
        float ratioStd = 4.0f / 3.0f;  // 1.3333

        // Height over width, so a portrait 1080x1920 screen gives 1.778.
        float aspectRatio = (float)Screen.height / (float)Screen.width;

        float diffThin = Mathf.Abs(aspectRatio - ratioThin);
        float diffStd = Mathf.Abs(aspectRatio - ratioStd);

        // The closer ratio wins: 1.778 gives 60 and 1.333 gives 48; the switch falls near 1.556,
        // with ties going to 48.
        if (diffThin < diffStd)
        {
            resultFOV = 60.0f;
        }
        else
        {
            resultFOV = 48.0f;
        }

        return resultFOV;
    }
}
