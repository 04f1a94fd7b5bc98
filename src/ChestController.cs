/*
 * Runs the chest display as a set of modes held by one logic controller. Start registers one mode
 * object per enum value and then enters None. Update advances whichever mode is current each
 * frame. Modes call back into the singleton to show their model, restart its timeline, hide it
 * when the mode ends, and switch mode once the timeline has finished. The static SetMode and
 * GetMode calls do nothing, or report None, when no valid instance exists.
 */
using UnityEngine;

public class ChestController : MonoSingleton<ChestController>
{
	#region Inner Types
	public enum ChestMode
	{
		None = 0,
		On,
		Off,
		Idle,
		Open,
		Close,
	}
	#endregion

	// Chest models
	public GameObject onClosedObj;
	public GameObject offClosedObj;
	public GameObject onOpenObj;
	public GameObject offOpenObj;
	public GameObject openObj;
	public GameObject closeObj;
	public GameObject idleObj;

	/// <summary>
	/// Modes are stored under the integer values of ChestMode, so the enum and the registrations
	/// must stay in step.
	/// </summary>
	private LogicControllerBase logicController = new LogicControllerBase();

	private void Start()
	{
		RegisterLogicModes();
	}

	private void RegisterLogicModes()
	{
		logicController.RegisterLogicMode((int)ChestMode.None,  new ChestMode_None());
		logicController.RegisterLogicMode((int)ChestMode.On,    new ChestMode_On());
		logicController.RegisterLogicMode((int)ChestMode.Off,   new ChestMode_Off());
		logicController.RegisterLogicMode((int)ChestMode.Idle,  new ChestMode_Idle());
		logicController.RegisterLogicMode((int)ChestMode.Open,  new ChestMode_Open());
		// After all six modes are registered, the controller is put into None, a mode that does
		// nothing.
		logicController.RegisterLogicMode((int)ChestMode.Close, new ChestMode_Close());

		// Start in None state
		logicController.SetLogicMode((int)ChestMode.None);
	}

	public static void SetMode(ChestMode mode)
	{
		// Without a valid instance the request is dropped silently.
		if (MonoSingleton<ChestController>.ValidInstance(false))
		{
			MonoSingleton<ChestController>.Instance.logicController.SetLogicMode((int)mode);
		}
	}

	public static ChestMode GetMode()
	{
		if (MonoSingleton<ChestController>.ValidInstance(false))
		{
			return (ChestMode)MonoSingleton<ChestController>.Instance.logicController.GetLogicMode();
		}

		return ChestMode.None;
	}

	private void Update()
	{
		UpdateChest();
	}

	public void UpdateChest()
	{
		logicController.UpdateController();
	}

	public void ActivateObject(GameObject obj)
	{
		if (obj != null)
		{
			// Activate the object
			obj.SetActive(true);

			// Reset the time of the timeline
			ZALVATIA.TimelineController timeline = obj.GetComponent<ZALVATIA.TimelineController>();
			// Resetting the time to 0 makes a reactivated model replay its timeline from the
			// start.
			if (timeline != null)
				timeline.Time = 0f;
		}
	}

	public void DeactivateObject(GameObject obj)
	{
		if (obj != null)
		{
			obj.SetActive(false);
		}
	}

	public void EndOfTimelineSetMode(GameObject obj, ChestMode mode)
	{
		if (obj != null)
		{
			ZALVATIA.TimelineController timeline = obj.GetComponent<ZALVATIA.TimelineController>();
			// Modes call this from their Update every frame, so the switch happens on the first
			// frame where Time has reached endTime.
			if (timeline != null && timeline.Time >= timeline.endTime)
			{
				SetMode(mode);
			}
		}
	}

	public bool ChestOpen
	{
		get
		{
			if (MonoSingleton<GameController>.ValidInstance(false))
			{
				// When a premium purchase is available, the result follows Settings.Dummy.
				// Otherwise it is true, and it is false when no GameController exists.
				return MonoSingleton<GameController>.Instance.Tweaks.premiumPurchaseAvailable ?
					MonoSingleton<GameController>.Instance.Settings.Dummy : true;
			}
			return false;
		}
	}

}
