/*
 * Stores a time span, a repeat count and a TimelineJump reference.
 */
using UnityEngine;

namespace ZALVATIA
{
	public struct TimelineJumpEntry
	{
		public float startTime;
		public float endTime;
		public int repeatCount;
		public TimelineJump timelineJump;
	}
}
