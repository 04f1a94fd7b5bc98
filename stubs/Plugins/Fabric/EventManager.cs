// Stand-in for Fabric's EventManager: plays nothing, but keeps which events were started and not
// yet stopped, so IsEventActive answers as it would.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
	public class EventManager : MonoBehaviour
	{
		private static EventManager instance;

		private HashSet<string> activeEvents = new HashSet<string>();

		// The scene's EventManager, or a new one on its own GameObject when there is none.
		public static EventManager Instance
		{
			get
			{
				if (instance == null) instance = FindObjectOfType(typeof(EventManager)) as EventManager;
				if (instance == null) instance = new GameObject("EventManager").AddComponent<EventManager>();
				return instance;
			}
		}

		public bool PostEvent(string eventName)
		{
			activeEvents.Add(eventName);
			return true;
		}

		public bool PostEvent(string eventName, EventAction eventAction)
		{
			return PostEvent(eventName, eventAction, null);
		}

		public bool PostEvent(string eventName, EventAction eventAction, object parameter)
		{
			if (eventAction == EventAction.StopSound) activeEvents.Remove(eventName);
			else if (eventAction == EventAction.StopAll) activeEvents.Clear();
			return true;
		}

		public bool IsEventActive(string eventName)
		{
			return activeEvents.Contains(eventName);
		}

		public bool SetDSPParameter(string eventName, DSPType dspType, string parameterName, float value, float time, float curve)
		{
			return true;
		}
	}
}
