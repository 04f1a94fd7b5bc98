using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// A named stretch of a timeline; PlayRange plays it from startTime and stops at endTime.
	/// </summary>
	[System.Serializable]
	public class TimelineRange
	{
		public string identifier;
		public float startTime;
		public float endTime;
	}
}
