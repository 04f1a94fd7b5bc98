/*
 * Stores a start and end time, a controller, flag bits and a start-time marker.
 */
using UnityEngine;

namespace ZALVATIA
{
	public struct TimelineCmd
	{
        /// <summary>
        /// Each flag has its own bit, so both can be set together.
        /// </summary>
        [System.Flags]
        public enum CmdFlags
        {
            hasEvents      = 1 << 0,
            hasTimeJumps   = 1 << 1,
        }

		public float startTime;
		public float endTime;
		public TimelineThreadAnimation attrController;
        public CmdFlags cmdFlags;
		public bool isStartTime;
	}
}
