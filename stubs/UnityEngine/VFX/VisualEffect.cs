// Stand-in for Unity's Visual Effect Graph (UnityEngine.VFX, UnityEngine.VFX.Utility): an effect keeps its exposed
// properties in dictionaries and records the events sent to it; binders write properties each frame and output
// event handlers react to events the host emits. So the game's code can run without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VFXEventAttribute
    {
        internal VFXEventAttribute() { }
    }

    public struct VFXOutputEventArgs
    {
        public VFXOutputEventArgs(int nameId, VFXEventAttribute eventAttribute)
        {
            this.nameId = nameId;
            this.eventAttribute = eventAttribute;
        }

        public int nameId { get; }
        public VFXEventAttribute eventAttribute { get; }
    }

    /// <summary>
    /// An exposed property exists once it has a value of that type: the host declares an effect's properties by
    /// setting them, as the effect's asset would.
    /// </summary>
    public class VisualEffect : Behaviour
    {
        private readonly Dictionary<(Type, int), object> values = new Dictionary<(Type, int), object>();

        /// <summary>Not a Unity API: the events sent to the graph (Play and Stop send OnPlay and OnStop).</summary>
        public List<string> sentEvents { get; } = new List<string>();

        public float playRate { get; set; } = 1f;
        public bool pause { get; set; }

        public Action<VFXOutputEventArgs> outputEventReceived;

        private static int Id(string name) => Shader.PropertyToID(name);

        private void Set<T>(int id, T value) => values[(typeof(T), id)] = value;
        private T Get<T>(int id) => values.TryGetValue((typeof(T), id), out var v) ? (T)v : default;
        private bool Has<T>(int id) => values.ContainsKey((typeof(T), id));

        public void SetFloat(string name, float f) => Set(Id(name), f);
        public void SetFloat(int nameID, float f) => Set(nameID, f);
        public float GetFloat(string name) => Get<float>(Id(name));
        public float GetFloat(int nameID) => Get<float>(nameID);
        public bool HasFloat(string name) => Has<float>(Id(name));
        public bool HasFloat(int nameID) => Has<float>(nameID);

        public void SetInt(string name, int i) => Set(Id(name), i);
        public void SetInt(int nameID, int i) => Set(nameID, i);
        public int GetInt(string name) => Get<int>(Id(name));
        public int GetInt(int nameID) => Get<int>(nameID);
        public bool HasInt(string name) => Has<int>(Id(name));
        public bool HasInt(int nameID) => Has<int>(nameID);

        public void SetBool(string name, bool b) => Set(Id(name), b);
        public void SetBool(int nameID, bool b) => Set(nameID, b);
        public bool GetBool(string name) => Get<bool>(Id(name));
        public bool GetBool(int nameID) => Get<bool>(nameID);
        public bool HasBool(string name) => Has<bool>(Id(name));
        public bool HasBool(int nameID) => Has<bool>(nameID);

        public void SetVector3(string name, Vector3 v) => Set(Id(name), v);
        public void SetVector3(int nameID, Vector3 v) => Set(nameID, v);
        public Vector3 GetVector3(string name) => Get<Vector3>(Id(name));
        public Vector3 GetVector3(int nameID) => Get<Vector3>(nameID);
        public bool HasVector3(string name) => Has<Vector3>(Id(name));
        public bool HasVector3(int nameID) => Has<Vector3>(nameID);

        public void SetVector4(string name, Vector4 v) => Set(Id(name), v);
        public void SetVector4(int nameID, Vector4 v) => Set(nameID, v);
        public Vector4 GetVector4(string name) => Get<Vector4>(Id(name));
        public Vector4 GetVector4(int nameID) => Get<Vector4>(nameID);
        public bool HasVector4(string name) => Has<Vector4>(Id(name));
        public bool HasVector4(int nameID) => Has<Vector4>(nameID);

        public void SetTexture(string name, Texture t) => Set(Id(name), t);
        public void SetTexture(int nameID, Texture t) => Set(nameID, t);
        public Texture GetTexture(string name) => Get<Texture>(Id(name));
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);
        public bool HasTexture(string name) => Has<Texture>(Id(name));
        public bool HasTexture(int nameID) => Has<Texture>(nameID);

        public VFXEventAttribute CreateVFXEventAttribute() => new VFXEventAttribute();

        public void SendEvent(string eventName) => sentEvents.Add(eventName);
        public void SendEvent(string eventName, VFXEventAttribute eventAttribute) => sentEvents.Add(eventName);
        public void Play() => SendEvent("OnPlay");
        public void Stop() => SendEvent("OnStop");
        public void Reinit() => sentEvents.Add("Reinit");

        /// <summary>Not a Unity API: the graph raises an output event, as a running effect would.</summary>
        public void EmitOutputEvent(string eventName, VFXEventAttribute eventAttribute = null) =>
            outputEventReceived?.Invoke(new VFXOutputEventArgs(Id(eventName), eventAttribute ?? new VFXEventAttribute()));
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

    /// <summary>Calls OnVFXOutputEvent when the object's effect raises the output event named outputEvent.</summary>
    public abstract class VFXOutputEventAbstractHandler : MonoBehaviour
    {
        public ExposedProperty outputEvent = "On Received Event";
        protected VisualEffect m_VisualEffect;

        public abstract bool canExecuteInEditor { get; }
        public abstract void OnVFXOutputEvent(VFXEventAttribute eventAttribute);

        protected virtual void OnEnable()
        {
            m_VisualEffect = GetComponent<VisualEffect>();
            if (m_VisualEffect != null) m_VisualEffect.outputEventReceived += OnOutputEventReceived;
        }

        protected virtual void OnDisable()
        {
            if (m_VisualEffect != null) m_VisualEffect.outputEventReceived -= OnOutputEventReceived;
        }

        private void OnOutputEventReceived(VFXOutputEventArgs args)
        {
            if (args.nameId == Shader.PropertyToID(outputEvent)) OnVFXOutputEvent(args.eventAttribute);
        }
    }
}
