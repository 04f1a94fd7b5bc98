// Stands in for the Unity engine's GameObject: a named, layered, tagged holder of components, the
// first of which is its Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components) AddComponent(type);
        }

        // Instantiate makes its copies without a Transform and registers them itself.
        GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (!withTransform) return;
            HeadlessPlayer.objects.Add(this);
            transform = (Transform)AddComponent(typeof(Transform));
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept; Unity accepts only 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept; Unity throws when set to a tag not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parentTransform;
                return active && ((object)parent == null || parent.go.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            Transform parent = transform.parentTransform;
            active = value;
            if ((object)parent != null && !parent.go.activeInHierarchy) return;
            if (value) Activated(); else Deactivated();
        }

        // Awake and OnEnable for the scripts of this object and its active children.
        internal void Activated()
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour script = c as MonoBehaviour;
                if (script != null && !script.destroyed && activeInHierarchy) script.Activated();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.go.active) child.go.Activated();
            }
        }

        internal void Deactivated()
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour script = c as MonoBehaviour;
                if (script != null && script.awoken) script.Deactivated();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.go.active) child.go.Deactivated();
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T) return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(found, false, true);
            return found.ToArray();
        }

        // This object first, then its descendants depth first; active ones only.
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(found, includeInactive, false);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive, bool selfOnly)
        {
            foreach (Component c in components)
            {
                if (c is T) found.Add((T)(object)c);
            }
            if (selfOnly) return;
            foreach (Transform child in transform.children)
            {
                if (includeInactive || child.go.active) child.go.Collect(found, includeInactive, false);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // As Unity's serializer does, a serialized List or array field left null is made empty.
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            for (Type t = type; t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    Type ft = f.FieldType;
                    if (!Serialized(f) || f.GetValue(c) != null) continue;
                    if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
            }
            MonoBehaviour script = c as MonoBehaviour;
            if (script != null && activeInHierarchy) script.Activated();
            return c;
        }

        // The first active object with that name.
        public static GameObject Find(string name)
        {
            // The name is matched whole, so a '/' is part of it; Unity reads a name with '/' as a
            // path down the hierarchy.
            foreach (GameObject go in HeadlessPlayer.objects)
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        // OnDisable for the tree if it was active, then OnDestroy, children included.
        internal override void DestroyNow()
        {
            if (activeInHierarchy) Deactivated();
            transform.parentTransform?.children.Remove(transform);
            Destroyed();
        }

        void Destroyed()
        {
            foreach (Component c in components)
            {
                MonoBehaviour script = c as MonoBehaviour;
                if (script != null && script.awoken) script.Send("OnDestroy");
                c.destroyed = true;
            }
            foreach (Transform child in transform.children) child.go.Destroyed();
            destroyed = true;
            HeadlessPlayer.objects.Remove(this);
        }

        // Instantiate: copies this tree into map (original -> copy) and wakes the copy. Each
        // component's serialized fields are copied through its class hierarchy; references into the
        // tree are pointed at the copies; lists, arrays and [Serializable] objects are copied too.
        internal void Clone(Dictionary<object, object> map)
        {
            List<GameObject> tree = new List<GameObject>();
            Tree(tree);
            foreach (GameObject src in tree)
            {
                GameObject copy = new GameObject(src == this ? name + "(Clone)" : src.name, false);
                copy.layer = src.layer;
                copy.tag = src.tag;
                copy.active = src.active;
                map[src] = copy;
                foreach (Component c in src.components)
                {
                    Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.go = copy;
                    copy.components.Add(cc);
                    map[c] = cc;
                }
                copy.transform = (Transform)copy.components[0];
            }
            foreach (GameObject src in tree)
            {
                foreach (Component c in src.components)
                {
                    if (c is Transform) ((Transform)map[c]).CopyFrom((Transform)c, map);
                    else CopyFields(c, map[c], c.GetType(), map);
                    if (c is Behaviour) ((Behaviour)map[c]).isEnabled = ((Behaviour)c).isEnabled;
                }
                HeadlessPlayer.objects.Add((GameObject)map[src]);
            }
            GameObject root = (GameObject)map[this];
            if (root.active) root.Activated();
        }

        void Tree(List<GameObject> tree)
        {
            tree.Add(this);
            foreach (Transform child in transform.children) child.go.Tree(tree);
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        // As Unity's serializer: public or [SerializeField] fields, not [NonSerialized], not readonly.
        static bool Serialized(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly;
        }

        // Values of plain types are kept as they are.
        static bool Plain(Type t)
        {
            // Delegates pass as plain, so a clone's delegate field calls the original's targets;
            // Unity does not serialize delegates, so Instantiate would not carry them over.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Delegate).IsAssignableFrom(t)
                || (t.IsValueType && (t.Assembly == typeof(object).Assembly || t.Assembly == typeof(Object).Assembly));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            object copy;
            if (value == null || Plain(value.GetType())) return value;
            if (map.TryGetValue(value, out copy)) return copy;
            Type t = value.GetType();
            if (value is Object) return value;
            Array array = value as Array;
            if (array != null)
            {
                Array newArray = (Array)array.Clone();
                map[value] = newArray;
                if (array.Rank == 1 && !Plain(t.GetElementType()))
                {
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return newArray;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                map[value] = list;
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            // Other core-library classes, such as Dictionary, and classes without [Serializable]
            // are shared with the original here; Unity's Instantiate does not copy such fields at
            // all.
            if (!t.IsValueType && (t.Assembly == typeof(object).Assembly
                || (t.Assembly != typeof(Object).Assembly && !t.IsDefined(typeof(SerializableAttribute), false)))) return value;
            copy = t.IsValueType ? value : memberwiseClone.Invoke(value, null);
            // Mapping the copy keeps two references to one [Serializable] object pointing at one
            // copy and ends cycles; Unity's serializer copies each such reference separately.
            if (!t.IsValueType) map[value] = copy;
            CopyFields(value, copy, t, map);
            return copy;
        }
    }
}
