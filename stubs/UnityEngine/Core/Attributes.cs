// Stand-in for Unity's script attributes, UnityEvent and ParentConstraint (UnityEngine, .Serialization, .Events,
// .Animations), so the game's code can run without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) => this.tooltip = tooltip;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : Attribute
    {
        public readonly float min;
        public MinAttribute(float min) => this.min = min;
    }

    /// <summary>AddComponent adds the named components first when they are missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) => this.oldName = oldName;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>An invoke list; Instantiate does not copy listeners added at run time.</summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => (listeners ??= new List<UnityAction>()).Add(call);
        public void RemoveListener(UnityAction call) => listeners?.Remove(call);

        public void Invoke()
        {
            if (listeners == null) return;
            foreach (var l in listeners.ToArray()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => (listeners ??= new List<UnityAction<T0>>()).Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners?.Remove(call);

        public void Invoke(T0 arg0)
        {
            if (listeners == null) return;
            foreach (var l in listeners.ToArray()) l(arg0);
        }
    }
}

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    /// <summary>
    /// Keeps the object at the pose it had relative to its sources when the constraint was activated (weighted
    /// positions, rotation of the heaviest source); applied each frame after LateUpdate.
    /// </summary>
    public sealed class ParentConstraint : Behaviour
    {
        private static readonly List<ParentConstraint> all = new List<ParentConstraint>();
        private readonly List<ConstraintSource> sources = new List<ConstraintSource>();
        private readonly List<Vector3> positionOffsets = new List<Vector3>();
        private readonly List<Quaternion> rotationOffsets = new List<Quaternion>();
        private bool active;

        public float weight { get; set; } = 1f;

        public bool constraintActive
        {
            get => active;
            set
            {
                // Offsets are captured here each time the constraint turns active; Unity's
                // constraintActive keeps the stored offsets, zero unless set, so there the object
                // snaps onto its sources.
                if (value && !active)
                {
                    positionOffsets.Clear();
                    rotationOffsets.Clear();
                    foreach (var s in sources)
                    {
                        var t = s.sourceTransform;
                        positionOffsets.Add(t != null ? t.InverseTransformPoint(transform.position) : Vector3.zero);
                        rotationOffsets.Add(t != null ? Quaternion.Inverse(t.rotation) * transform.rotation : Quaternion.identity);
                    }
                }
                active = value;
            }
        }

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            return sources.Count - 1;
        }

        internal override void OnComponentAdded() => all.Add(this);

        internal static void ApplyAll()
        {
            all.RemoveAll(c => c.destroyed);
            foreach (var c in all.ToArray())
                if (c.active && c.isActiveAndEnabled) c.Apply();
        }

        private void Apply()
        {
            Vector3 sum = Vector3.zero;
            float total = 0f, best = 0f;
            Quaternion rot = transform.rotation;
            for (int i = 0; i < sources.Count && i < positionOffsets.Count; i++)
            {
                var t = sources[i].sourceTransform;
                float w = sources[i].weight;
                if (t == null || w <= 0f) continue;
                sum += t.TransformPoint(positionOffsets[i]) * w;
                total += w;
                // Rotation follows the heaviest source only; Unity blends the sources' rotations
                // by weight.
                if (w > best) { best = w; rot = t.rotation * rotationOffsets[i]; }
            }
            if (total <= 0f) return;
            var pos = Vector3.Lerp(transform.position, sum / total, weight);
            transform.SetPositionAndRotation(pos, Quaternion.Slerp(transform.rotation, rot, weight));
        }
    }
}
