using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// One thread of a timeline, from startTime to endTime. With hasEvents it raises an event at its
	/// start; with hasTimeJumps its timeJump acts at its end.
	/// </summary>
	[System.Serializable]
	public class TimelineThreadAnimation
	{
		public string identifier;
		public float startTime;
		public float endTime;
		public TimelineCmd.CmdFlags cmdFlags;
		public TimelineJump timeJump;
	}
}
