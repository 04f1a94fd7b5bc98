using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// Sends the time from the end of its thread back to the thread's start, up to repeatCount
	/// times.
	/// </summary>
	[System.Serializable]
	public class TimelineJump
	{
		public string identifier;
		public int repeatCount;
	}
}
