// Stands in for the Unity engine's Transform: position, rotation and scale, local to the parent,
// and the parent/child hierarchy. Enumerating it gives the children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            // Multiplies scales axis by axis and ignores rotation, unlike Unity: a child turned
            // 90° about z under a parent scaled (2, 1, 1) gets (2, 1, 1) here but (1, 2, 1) in
            // Unity.
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        // Keeps the world position, rotation and scale, as Unity's parent setter does. Moving under
        // an inactive parent (or out from under one) disables (or enables) the object.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                bool wasActive = go.activeInHierarchy;
                Vector3 p = position;
                Quaternion r = rotation;
                Vector3 s = lossyScale;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                    Vector3 ps = value.lossyScale;
                    s = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
                }
                position = p;
                rotation = r;
                localScale = s;
                if (go.activeInHierarchy != wasActive)
                {
                    if (wasActive) go.Deactivated(); else go.Activated();
                }
            }
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException here; Unity throws a
        /// UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        // Turns forward towards the point, keeping up as near to the world's up as it can.
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 f = (worldPosition - position).normalized;
            if (f == Vector3.zero) return;
            Vector3 r = new Vector3(f.z, 0f, -f.x).normalized;
            if (r == Vector3.zero) r = Vector3.right;
            Vector3 u = new Vector3(f.y * r.z - f.z * r.y, f.z * r.x - f.x * r.z, f.x * r.y - f.y * r.x);
            // The rotation matrix's columns are r, u and f.
            float trace = r.x + u.y + f.z;
            Quaternion q;
            if (trace > 0f)
            {
                float k = 0.5f / Mathf.Sqrt(trace + 1f);
                q = new Quaternion((u.z - f.y) * k, (f.x - r.z) * k, (r.y - u.x) * k, 0.25f / k);
            }
            else if (r.x > u.y && r.x > f.z)
            {
                float k = 2f * Mathf.Sqrt(1f + r.x - u.y - f.z);
                q = new Quaternion(0.25f * k, (u.x + r.y) / k, (f.x + r.z) / k, (u.z - f.y) / k);
            }
            else if (u.y > f.z)
            {
                float k = 2f * Mathf.Sqrt(1f + u.y - r.x - f.z);
                q = new Quaternion((u.x + r.y) / k, 0.25f * k, (f.y + u.z) / k, (f.x - r.z) / k);
            }
            else
            {
                float k = 2f * Mathf.Sqrt(1f + f.z - r.x - u.y);
                q = new Quaternion((f.x + r.z) / k, (f.y + u.z) / k, 0.25f * k, (r.y - u.x) / k);
            }
            rotation = q;
        }

        // Instantiate: the copy of the tree's root keeps the original's world place.
        internal void CopyFrom(Transform src, Dictionary<object, object> map)
        {
            object copyParent;
            localScale = src.localScale;
            if (src.parentTransform != null && map.TryGetValue(src.parentTransform, out copyParent))
            {
                parentTransform = (Transform)copyParent;
                parentTransform.children.Add(this);
                localPosition = src.localPosition;
                localRotation = src.localRotation;
            }
            else
            {
                localPosition = src.position;
                localRotation = src.rotation;
            }
        }
    }
}
