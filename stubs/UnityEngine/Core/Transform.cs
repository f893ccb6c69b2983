// Stand-in for Unity's Transform (UnityEngine): a plain parent/child tree with local pose and world-space
// conversions, so the game's code can run without the engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentField;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentField != null) t = t.parentField;
                return t;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Enumerates a copy of the child list taken when the loop starts, so detaching or
        /// reparenting children inside a foreach still visits every original child; Unity's
        /// enumerator reads the live child list by index, so the same loop skips children there.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.parentField)
                if (t == parent) return true;
            return false;
        }

        /// <summary>Finds a child by name, or by a path such as "a/b".</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentField) return;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make a transform a child of itself or of its own children.", this);
                return;
            }
            bool was = go.activeInHierarchy;
            var scene = root.go.sceneData;
            SetParentRaw(p, worldPositionStays);
            if (p == null && !go.asset) go.sceneData = scene;
            if (was != go.activeInHierarchy && !go.destroyed) Lifecycle.HierarchyActiveChanged(go, !was);
        }

        internal void SetParentRaw(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (!worldPositionStays) return;
            SetPositionAndRotation(pos, rot);
            var ps = p != null ? p.lossyScale : Vector3.one;
            localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 position
        {
            get => parentField != null ? parentField.TransformPoint(localPosition) : localPosition;
            set => localPosition = parentField != null ? parentField.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parentField != null ? parentField.rotation * localRotation : localRotation;
            set => localRotation = parentField != null ? Quaternion.Inverse(parentField.rotation) * value : value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies parent and local scales component by component and ignores rotation; Unity
        /// derives lossyScale from the full world matrix, so the two differ under a rotated parent
        /// with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale => parentField != null ? Vector3.Scale(parentField.lossyScale, localScale) : localScale;

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentField != null ? parentField.TransformPoint(local) : local;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentField != null) p = parentField.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public Vector3 TransformVector(Vector3 v)
        {
            var local = localRotation * Vector3.Scale(localScale, v);
            return parentField != null ? parentField.TransformVector(local) : local;
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            if (parentField != null) v = parentField.InverseTransformVector(v);
            v = Quaternion.Inverse(localRotation) * v;
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public Matrix4x4 localToWorldMatrix
            => parentField != null ? parentField.localToWorldMatrix * Matrix4x4.TRS(localPosition, localRotation, localScale)
                : Matrix4x4.TRS(localPosition, localRotation, localScale);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
    }
}
