using System;
using UnityEngine;

namespace ZALVATIA {
  /// <summary>
  /// The listeners of one named event of EventManager.
  /// </summary>
  public class EventSet {
    public delegate void EventDelegate(MonoBehaviour obj, EventArgs args);

    public EventDelegate listeners;
  }
}
