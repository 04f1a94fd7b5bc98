using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVATIA
{
	/// <summary>
	/// Runs its time on by Time.deltaTime each frame and stops at endTime, or at the end of the range
	/// that PlayRange started. The threads become commands sorted by time: passing a thread's start
	/// raises its event, reaching its end makes its time jump.
	/// </summary>
	public class TimelineController : MonoBehaviour
	{
		public float endTime;
		public List<TimelineRange> ranges;
		public List<TimelineThreadAnimation> threads;

		public Func<TimelineEventCallbackData, TimelineEventCallbackData.ReturnType> EventCallback;
		public Func<TimelineJumpCallbackData, TimelineJumpCallbackData.ReturnType> JumpCallback;

		// Built from threads on first use
		private TimelineCmd[] cmds;
		private TimelineJumpEntry[] jumps;
		private int nextCmd;
		private float time;
		private TimelineRange activeRange;

		public TimelineRange ActiveRange { get { return activeRange; } }

		/// <summary>
		/// Setting moves the time without raising events, and refills the jump repeat counts.
		/// </summary>
		public float Time
		{
			get { return time; }
			set
			{
				Seek(value);
				for (int i = 0; i < jumps.Length; i++)
					jumps[i].repeatCount = jumps[i].timelineJump.repeatCount;
			}
		}

		public void PlayRange(string name)
		{
			foreach (TimelineRange range in ranges)
			{
				if (range.identifier == name)
				{
					activeRange = range;
					Time = range.startTime;
					return;
				}
			}
		}

		void Update()
		{
			float stopTime = (activeRange != null) ? activeRange.endTime : endTime;
			if (time >= stopTime)
				return;

			float nextTime = Mathf.Min(time + UnityEngine.Time.deltaTime, stopTime);
			BuildCmds();
			while (nextCmd < cmds.Length && CmdTime(cmds[nextCmd]) <= nextTime)
			{
				TimelineCmd cmd = cmds[nextCmd];
				time = CmdTime(cmd);
				if (cmd.isStartTime && (cmd.cmdFlags & TimelineCmd.CmdFlags.hasEvents) != 0 && EventCallback != null)
				{
					TimelineEventCallbackData eventData = new TimelineEventCallbackData();
					eventData.identifier = cmd.attrController.identifier;
					// Held at the event; the callback is asked again next frame
					if (EventCallback(eventData) == TimelineEventCallbackData.ReturnType.Pause)
						return;
				}
				if (!cmd.isStartTime && (cmd.cmdFlags & TimelineCmd.CmdFlags.hasTimeJumps) != 0)
				{
					int j = 0;
					while (jumps[j].timelineJump != cmd.attrController.timeJump)
						j++;
					if (jumps[j].repeatCount > 0)
					{
						TimelineJumpCallbackData jumpData = new TimelineJumpCallbackData();
						jumpData.identifier = jumps[j].timelineJump.identifier;
						if (JumpCallback == null || JumpCallback(jumpData) == TimelineJumpCallbackData.ReturnType.ProcessJump)
						{
							jumps[j].repeatCount--;
							Seek(jumps[j].startTime);
							return;
						}
					}
				}
				nextCmd++;
			}
			time = nextTime;
		}

		void Seek(float newTime)
		{
			BuildCmds();
			time = newTime;
			nextCmd = 0;
			while (nextCmd < cmds.Length && CmdTime(cmds[nextCmd]) < newTime)
				nextCmd++;
		}

		static float CmdTime(TimelineCmd cmd)
		{
			return cmd.isStartTime ? cmd.startTime : cmd.endTime;
		}

		/// <summary>
		/// Each thread gives a start and an end command. At equal times ends (sortValue 0) come before
		/// starts (sortValue 1).
		/// </summary>
		void BuildCmds()
		{
			if (cmds != null)
				return;

			List<TimelineThreadAnimationSortItem> items = new List<TimelineThreadAnimationSortItem>();
			List<TimelineJumpEntry> entries = new List<TimelineJumpEntry>();
			foreach (TimelineThreadAnimation thread in threads)
			{
				for (int sortValue = 0; sortValue < 2; sortValue++)
				{
					TimelineThreadAnimationSortItem item = new TimelineThreadAnimationSortItem();
					item.sortTime = (sortValue == 0) ? thread.endTime : thread.startTime;
					item.sortValue = sortValue;
					item.cmdFlags = thread.cmdFlags;
					item.attrController = thread;
					items.Add(item);
				}
				if ((thread.cmdFlags & TimelineCmd.CmdFlags.hasTimeJumps) != 0)
				{
					TimelineJumpEntry entry = new TimelineJumpEntry();
					entry.startTime = thread.startTime;
					entry.endTime = thread.endTime;
					entry.repeatCount = thread.timeJump.repeatCount;
					entry.timelineJump = thread.timeJump;
					entries.Add(entry);
				}
			}
			items.Sort((a, b) => (a.sortTime != b.sortTime) ? a.sortTime.CompareTo(b.sortTime) : a.sortValue.CompareTo(b.sortValue));

			cmds = new TimelineCmd[items.Count];
			for (int i = 0; i < items.Count; i++)
			{
				cmds[i].startTime = items[i].attrController.startTime;
				cmds[i].endTime = items[i].attrController.endTime;
				cmds[i].attrController = items[i].attrController;
				cmds[i].cmdFlags = items[i].cmdFlags;
				cmds[i].isStartTime = (items[i].sortValue == 1);
			}
			jumps = entries.ToArray();
		}
	}
}
