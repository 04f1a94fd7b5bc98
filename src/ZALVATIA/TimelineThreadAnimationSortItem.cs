/*
 * Holds a float and an int sort key, command flags and a controller reference.
 */
using UnityEngine;

namespace ZALVATIA
{
	public struct TimelineThreadAnimationSortItem
	{
		public float sortTime;
		public int sortValue;
        public TimelineCmd.CmdFlags cmdFlags;
		public TimelineThreadAnimation attrController;
	}
}
