using UnityEngine;

/// <summary>
/// Appear state; picks the open or closed model by ChestOpen, then moves to Idle when its timeline
/// ends.
/// </summary>
public class ChestMode_On : LogicMode
{
	private GameObject obj;

	public override void Begin(int prevMode)
	{
		// Decide which object to activate
		obj = MonoSingleton<ChestController>.Instance.ChestOpen ?
			MonoSingleton<ChestController>.Instance.onOpenObj :
			MonoSingleton<ChestController>.Instance.onClosedObj;

		// Activate the object and ensure the timeline begins
		MonoSingleton<ChestController>.Instance.ActivateObject(obj);
	}

	public override void Update()
	{
		MonoSingleton<ChestController>.Instance.EndOfTimelineSetMode(obj, ChestController.ChestMode.Idle);
	}

	public override void End(int nextMode)
	{
		// Deactivate when ending
		MonoSingleton<ChestController>.Instance.DeactivateObject(obj);
	}
}
