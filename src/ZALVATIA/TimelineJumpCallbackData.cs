using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// Passed to TimelineController.JumpCallback; identifier names the jump.
	/// </summary>
	public class TimelineJumpCallbackData
	{
		public enum ReturnType
		{
			ProcessJump,
			SkipJump,
		}

		public string identifier;
	}
}
