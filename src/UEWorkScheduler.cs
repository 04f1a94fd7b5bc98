using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Attempts to normalize the execution of deferred construction by providing
/// a component for registering queues of tasks to be executed in coroutines.
/// </summary>
public class UEWorkScheduler : MonoBehaviour {
  //map queues in this scene by string name
  private Dictionary<string, List<IEnumerator>> queues = new Dictionary<string, List<IEnumerator>>();

  /// <summary>
  /// Schedules work to be done on queues during the underlying MonoBehaviors update() task
  /// </summary>
  /// <param name="name">Name of the work queue</param>
  /// <param name="task">Task representing a single unit of work</param>
  public void ScheduleWorkItem(string name, IEnumerator task) {
    //setup sim tasks queue for this scene
    if (!queues.ContainsKey(name)) {
      // The first task for a name creates its queue and starts its only coroutine; that task runs
      // no sooner than the next frame.
      queues[name] = new List<IEnumerator>();
      //begin the coroutine that process this queue
      StartCoroutine(ProcessQueue(name));
    }
    //add the task
    queues[name].Add(task);
  }

  /// <summary>
  /// Executes tasks in a work queue once per frame in-order.
  /// </summary>
  /// <param name="name">Name of the work queue</param>
  private IEnumerator ProcessQueue(string name) {
    List<IEnumerator> tasks = queues[name];
    while(true) {
      //wait till the next frame
      yield return null;
      if (tasks.Count > 0) {
        IEnumerator task = tasks.Pop<IEnumerator>(0);
        //pop the next task and step through its execution
        while(task.MoveNext()) {
          // Forwarding each yielded value lets a task wait across frames; the next task starts
          // only after this one finishes.
          yield return task.Current;
        }
      }
      if (tasks.Count == 0) {
        // Removing the emptied queue makes the next ScheduleWorkItem with this name start a fresh
        // coroutine.
        queues.Remove(name);
        yield break;
      }
    }
  }
}
