// Stand-in for Unity's GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject (UnityEngine),
// so the game's code can run without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The members here do not check whether this object or its component was destroyed, and they
    /// go on working on it, while Unity throws MissingReferenceException when a destroyed
    /// GameObject or component is used.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformField;
        internal bool activeSelf0 = true, asset;
        internal SceneData sceneData;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool register)
        {
            objName = name;
            transformField = new Transform { go = this };
            components.Add(transformField);
            if (!register) return;
            sceneData = SceneManager.Landing;
            Lifecycle.gameObjects.Add(this);
        }

        public Transform transform => transformField;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, while Unity reports an error when the tag isn't defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelf0;
        public bool activeInHierarchy => activeSelf0 && (transformField.parentField == null ? !asset : transformField.parentField.go.activeInHierarchy);
        public Scene scene => new Scene(transformField.root.go.sceneData);
        internal bool IsAsset => transformField.root.go.asset;

        public void SetActive(bool value)
        {
            if (activeSelf0 == value) return;
            bool was = activeInHierarchy;
            activeSelf0 = value;
            if (was != activeInHierarchy) Lifecycle.HierarchyActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transformField)) return transformField;
                var t = (Transform)CreateLike(type);
                ReplaceTransform(t);
                return t;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)CreateLike(type);
            FillSerializedDefaults(c);
            c.go = this;
            components.Add(c);
            Lifecycle.ComponentAdded(c);
            return c;
        }

        /// <summary>Puts a Transform subclass (e.g. RectTransform) in place of the current Transform, keeping pose and hierarchy.</summary>
        internal void ReplaceTransform(Transform t)
        {
            var old = transformField;
            t.go = this;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.parentField = old.parentField;
            if (t.parentField != null) t.parentField.children[t.parentField.children.IndexOf(old)] = t;
            t.children.AddRange(old.children);
            foreach (var child in t.children) child.parentField = t;
            components[0] = transformField = t;
            old.destroyed = true;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in components)
                if (c is T t) results.Add(t);
        }

        /// <summary>The object itself is always searched, as Unity does; its children only while active unless asked.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T own = GetComponent<T>();
            if (own != null) return own;
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject g, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (var c in g.components)
                if (c is T t) list.Add(t);
            foreach (var child in g.transformField.children) Collect(child.go, list, includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transformField; t != null; t = t.parentField)
                if (includeInactive || t.go.activeInHierarchy)
                {
                    var c = t.go.GetComponent<T>();
                    if (c != null) return c;
                }
            return default;
        }

        /// <summary>
        /// Calls, on every enabled MonoBehaviour here, the instance method of that name (any visibility, base classes
        /// too) taking one parameter assignable from the argument, or none. Used for trigger/collision messages.
        /// </summary>
        internal void SendEngineMessage(string methodName, object argument)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour b && b.enabled && !b.destroyed)
                    Lifecycle.SendMessage(b, methodName, argument);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transformField;
        /// <summary>
        /// This is a plain string comparison, so an undefined tag just gives false here, while
        /// Unity reports that the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => go.tag == tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);

        /// <summary>Not a Unity API: engine components override this to react to their creation (AddComponent or Instantiate).</summary>
        internal virtual void OnComponentAdded() { }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour b && go != null && go.activeInHierarchy && !destroyed) Lifecycle.EnabledChanged(b);
            }
        }

        public bool isActiveAndEnabled => enabledField && !destroyed && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, running;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy || destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!", this);
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Coroutines.Stop(this, routine, null);
        }

        public void StopAllCoroutines() => Coroutines.Stop(this, null, null);
    }

    public class ScriptableObject : Object
    {
        internal bool awoken, running;

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)CreateLike(type);
            FillSerializedDefaults(so);
            so.objName = "";
            Lifecycle.RegisterAsset(so);
            return so;
        }
    }
}
