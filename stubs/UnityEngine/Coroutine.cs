// Stands in for the Unity engine's Coroutine: a running IEnumerator and what it waits for. A
// yielded IEnumerator runs nested; null or anything unknown waits one frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        object wait;
        int waitFrame;
        float waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (Time.frameCount == waitFrame) return false;
            return !(wait is WaitForSeconds) || Time.time >= waitUntil;
        }

        // Runs to the next yield; an exception is logged and ends the coroutine.
        internal void Step()
        {
            while (routines.Count > 0)
            {
                IEnumerator routine = routines.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    break;
                }
                if (!more)
                {
                    routines.Pop();
                    continue;
                }
                wait = routine.Current;
                if (wait is IEnumerator)
                {
                    routines.Push((IEnumerator)wait);
                    continue;
                }
                waitFrame = Time.frameCount;
                if (wait is WaitForSeconds) waitUntil = Time.time + ((WaitForSeconds)wait).seconds;
                return;
            }
            done = true;
        }
    }
}
