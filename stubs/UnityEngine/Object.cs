// Stands in for the Unity engine's Object: names, instance ids, destruction, finding and copying.
// A destroyed object compares equal to null, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastID;
        int instanceID = ++lastID;
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceID; }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj) HeadlessPlayer.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) obj.DestroyNow();
        }

        internal virtual void DestroyNow() { destroyed = true; }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = HeadlessPlayer.Find(type, false);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type) { return HeadlessPlayer.Find(type, false); }

        // A GameObject or component is copied with its whole GameObject tree (see GameObject.Clone).
        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.instanceID = ++lastID;
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            (go ?? component.gameObject).Clone(map);
            return (Object)map[original];
        }

        public static implicit operator bool(Object obj) { return (object)obj != null && !obj.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if ((object)b == null) return (object)a == null || a.destroyed;
            if ((object)a == null) return b.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
    }
}
