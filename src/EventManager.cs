using System;
using System.Collections.Generic;
using UnityEngine;
using ZALVATIA;

/// <summary>
/// Named events for static callbacks. Each event name holds the set of its listeners.
/// </summary>
public class EventManager : MonoSingletonAuto<EventManager>
{
    private Dictionary<string, EventSet> events = new Dictionary<string, EventSet>();

    public static void AddListener(string eventName, EventSet.EventDelegate listener)
    {
        EventSet eventSet;
        if (!Instance.events.TryGetValue(eventName, out eventSet))
        {
            eventSet = new EventSet();
            Instance.events.Add(eventName, eventSet);
        }
        eventSet.listeners += listener;
    }

    public static void RemoveListener(string eventName, EventSet.EventDelegate listener)
    {
        EventSet eventSet;
        if (Instance.events.TryGetValue(eventName, out eventSet))
        {
            eventSet.listeners -= listener;
        }
    }

    /// <summary>
    /// An event nobody listens to is dropped. Listeners may remove themselves while it is sent.
    /// </summary>
    public static void BroadcastEvent(string eventName, MonoBehaviour sender, EventArgs args)
    {
        EventSet eventSet;
        if (Instance.events.TryGetValue(eventName, out eventSet) && eventSet.listeners != null)
        {
            eventSet.listeners(sender, args);
        }
    }
}
