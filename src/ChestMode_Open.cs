using UnityEngine;

/// <summary>
/// Open state; has no automatic exit, so something else must set the next mode.
/// </summary>
public class ChestMode_Open : LogicMode
{
	private GameObject obj;

	public override void Begin(int prevMode)
	{
		obj = MonoSingleton<ChestController>.Instance.openObj;

		// Activate the object and ensure the timeline begins
		MonoSingleton<ChestController>.Instance.ActivateObject(obj);
	}

	public override void Update()
	{
	}

	public override void End(int nextMode)
	{
		// Deactivate when ending
		MonoSingleton<ChestController>.Instance.DeactivateObject(obj);
	}
}
