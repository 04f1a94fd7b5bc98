using UnityEngine;

/// <summary>
/// Idle state; stays until another mode is set from outside, as Update never changes mode.
/// </summary>
public class ChestMode_Idle : LogicMode
{
	private GameObject obj;

	public override void Begin(int prevMode)
	{
		obj = MonoSingleton<ChestController>.Instance.idleObj;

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
