// Stands in for the Unity player's frame loop: the scene (every live GameObject, in the order they
// were made), the coroutines, and the frame itself. The host calls Frame once per frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class HeadlessPlayer
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        // Seconds of game time per frame.
        public static float step = 1f / 30f;
        public static bool quitRequested { get; private set; }

        // One frame: time, Start, Update, coroutines, LateUpdate, end-of-frame coroutines, pending
        // destruction, then the input's one-frame flags are cleared.
        public static void Frame()
        {
            Time.Advance(step);
            bool more = true;
            while (more)
            {
                more = false;
                foreach (MonoBehaviour script in Scripts())
                {
                    if (script.started || !Running(script)) continue;
                    script.started = more = true;
                    script.Send("Start");
                }
            }
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.started && Running(script)) script.Send("Update");
            }
            RunCoroutines(false);
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.started && Running(script)) script.Send("LateUpdate");
            }
            RunCoroutines(true);
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj) obj.DestroyNow();
            }
            Input.EndFrame();
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (Running(script)) script.Send("OnApplicationPause", paused);
            }
        }

        // As Application.Quit: OnApplicationQuit everywhere, and PlayerPrefs are written.
        public static void Quit()
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (Running(script)) script.Send("OnApplicationQuit");
            }
            PlayerPrefs.Save();
            quitRequested = true;
        }

        // For a test to start clean: every object is destroyed at once.
        public static void Reset()
        {
            while (objects.Count > 0)
            {
                Transform root = objects[0].transform;
                while ((object)root.parentTransform != null) root = root.parentTransform;
                root.go.DestroyNow();
            }
            pendingDestroy.Clear();
            coroutines.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Application.internetReachability = NetworkReachability.NotReachable;
            quitRequested = false;
        }

        // The enabled scripts of active objects, at the moment of the call.
        static List<MonoBehaviour> Scripts()
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    MonoBehaviour script = c as MonoBehaviour;
                    if (script != null && script.isEnabled) scripts.Add(script);
                }
            }
            return scripts;
        }

        // Still alive, enabled and active: an earlier script of the same frame may have changed it.
        static bool Running(MonoBehaviour script)
        {
            return !script.destroyed && script.isEnabled && script.go.activeInHierarchy;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.Ready(endOfFrame)) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (ReferenceEquals(c.owner, owner)) c.done = true;
            }
        }

        internal static Object[] Find(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in objects)
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c)) found.Add(c);
                }
            }
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }
    }
}
