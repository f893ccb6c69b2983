// Stand-in for Unity's Visual Effect Graph (UnityEngine.VFX, UnityEngine.VFX.Utility): an effect keeps its exposed
// properties in dictionaries; binders write properties each frame. So the game's code can run without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VFXEventAttribute
    {
        internal VFXEventAttribute() { }
    }

    /// <summary>
    /// An exposed property exists once it has a value of that type: the host declares an effect's properties by
    /// setting them, as the effect's asset would.
    /// </summary>
    public class VisualEffect : Behaviour
    {
        private readonly Dictionary<(Type, int), object> values = new Dictionary<(Type, int), object>();

        private static int Id(string name) => Shader.PropertyToID(name);

        private void Set<T>(int id, T value) => values[(typeof(T), id)] = value;
        private T Get<T>(int id) => values.TryGetValue((typeof(T), id), out var v) ? (T)v : default;
        private bool Has<T>(int id) => values.ContainsKey((typeof(T), id));

        public void SetFloat(string name, float f) => Set(Id(name), f);
        public float GetFloat(string name) => Get<float>(Id(name));

        public void SetBool(string name, bool b) => Set(Id(name), b);

        public void SetVector3(string name, Vector3 v) => Set(Id(name), v);
        public bool HasVector3(string name) => Has<Vector3>(Id(name));
    }
}

namespace UnityEngine.VFX.Utility
{
    /// <summary>A property name; converts from and to a string (the game reads it as one).</summary>
    [Serializable]
    public class ExposedProperty
    {
        [SerializeField] private string m_Name;

        public ExposedProperty() { }

        private ExposedProperty(string name) => m_Name = name;

        public static implicit operator ExposedProperty(string name) => new ExposedProperty(name);
        public static implicit operator string(ExposedProperty parameter) => parameter?.m_Name;

        public override string ToString() => m_Name;
    }

    /// <summary>Each frame, lets every valid binder on the object write into the effect.</summary>
    public class VFXPropertyBinder : MonoBehaviour
    {
        [SerializeField] internal List<VFXBinderBase> m_Bindings = new List<VFXBinderBase>();

        public T AddPropertyBinder<T>() where T : VFXBinderBase
        {
            var binder = gameObject.AddComponent<T>();
            if (!m_Bindings.Contains(binder)) m_Bindings.Add(binder);
            return binder;
        }

        private void Update()
        {
            var effect = GetComponent<VisualEffect>();
            if (effect == null) return;
            foreach (var binder in m_Bindings.ToArray())
                if (binder != null && binder.isActiveAndEnabled && binder.IsValid(effect)) binder.UpdateBinding(effect);
        }
    }

    public abstract class VFXBinderBase : MonoBehaviour
    {
        protected VFXPropertyBinder binder;

        public abstract bool IsValid(VisualEffect component);
        public abstract void UpdateBinding(VisualEffect component);

        protected virtual void Awake() => binder = GetComponent<VFXPropertyBinder>();

        protected virtual void OnEnable()
        {
            if (binder != null && !binder.m_Bindings.Contains(this)) binder.m_Bindings.Add(this);
        }

        protected virtual void OnDisable()
        {
            if (binder != null) binder.m_Bindings.Remove(this);
        }
    }

    /// <summary>Base of the game's handlers for an effect's output events.</summary>
    public abstract class VFXOutputEventAbstractHandler : MonoBehaviour
    {
        public abstract bool canExecuteInEditor { get; }
        public abstract void OnVFXOutputEvent(VFXEventAttribute eventAttribute);
    }
}
