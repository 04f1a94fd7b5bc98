/*
 * A mode with no behaviour: entering, updating or leaving it changes nothing.
 */
using UnityEngine;

public class ChestMode_None : LogicMode
{
	public override void Begin(int prevMode)
	{
	}

	public override void Update()
	{
	}

	public override void End(int nextMode)
	{

	}
}
