using UnityEngine;

/// <summary>
/// Disappear state; picks the open or closed model by ChestOpen, then returns to None when its
/// timeline ends.
/// </summary>
public class ChestMode_Off : LogicMode
{
	private GameObject obj;

	public override void Begin(int prevMode)
	{
		// Decide which object to activate
		obj = MonoSingleton<ChestController>.Instance.ChestOpen ?
			MonoSingleton<ChestController>.Instance.offOpenObj :
			MonoSingleton<ChestController>.Instance.offClosedObj;

		// Activate the object and ensure the timeline begins
		MonoSingleton<ChestController>.Instance.ActivateObject(obj);
	}

	public override void Update()
	{
		MonoSingleton<ChestController>.Instance.EndOfTimelineSetMode(obj, ChestController.ChestMode.None);
	}

	public override void End(int nextMode)
	{
		// Deactivate when ending
		MonoSingleton<ChestController>.Instance.DeactivateObject(obj);
	}
}
