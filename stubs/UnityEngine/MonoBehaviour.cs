// Stands in for the Unity engine's MonoBehaviour: a script. Its messages (Awake, Start, Update...)
// are found by reflection, private ones and those of base classes included, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            HeadlessPlayer.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        // An exception is logged and the frame goes on, as in a Unity player.
        internal void Send(string message, params object[] args)
        {
            Type type = GetType();
            MethodInfo method;
            if (!messages.TryGetValue((type, message), out method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.GetTypeArray(args), null);
                }
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        // Called when the object becomes active in the hierarchy: Awake once, then OnEnable.
        internal void Activated()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (isEnabled && !destroyed && go.activeInHierarchy) Send("OnEnable");
        }

        internal void Deactivated()
        {
            if (isEnabled) Send("OnDisable");
            HeadlessPlayer.StopCoroutines(this);
        }

        internal override void DestroyNow()
        {
            if (go.activeInHierarchy) Deactivated();
            if (awoken) Send("OnDestroy");
            base.DestroyNow();
        }
    }
}
