using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// Passed to TimelineController.EventCallback; identifier names the thread that carries the
	/// event.
	/// </summary>
	public class TimelineEventCallbackData
	{
		public enum ReturnType
		{
			Continue,
			Pause,
		}

		public string identifier;
	}
}
