// Stand-in for Unity's script life cycle (UnityEngine): finds Awake/OnEnable/Start/Update/... by reflection and
// calls them as objects are added, activated, enabled and destroyed, so the game's code can run without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal enum Cb { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        /// <summary>While above zero (a scene being built) Awake/OnEnable wait until the builder has finished.</summary>
        internal static int deferDepth;

        private static readonly Dictionary<Type, MethodInfo[]> callbacks = new Dictionary<Type, MethodInfo[]>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> messages = new Dictionary<(Type, string, Type), MethodInfo>();
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Method(object target, Cb cb)
        {
            var type = target.GetType();
            if (!callbacks.TryGetValue(type, out var methods))
            {
                methods = new MethodInfo[8];
                for (int i = 0; i < 8; i++)
                    for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && methods[i] == null; t = t.BaseType)
                        methods[i] = t.GetMethod(((Cb)i).ToString(), Flags, null, Type.EmptyTypes, null);
                callbacks[type] = methods;
            }
            return methods[(int)cb];
        }

        internal static void Call(object target, Cb cb)
        {
            var m = Method(target, cb);
            if (m == null) return;
            var result = Invoke(m, target, null);
            // Any callback that returns an IEnumerator, Awake or Update as well, is run as a
            // coroutine here, while Unity allows this only for Start and reports an error for the
            // others.
            if (result is IEnumerator routine && target is MonoBehaviour b) b.StartCoroutine(routine);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, target as Object);
                return null;
            }
        }

        internal static void SendMessage(MonoBehaviour b, string name, object arg)
        {
            var key = (b.GetType(), name, arg?.GetType());
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); t != null && m == null; t = t.BaseType)
                    foreach (var c in t.GetMethods(Flags))
                    {
                        var ps = c.GetParameters();
                        if (c.Name != name || ps.Length > 1 || ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) continue;
                        if (m == null || ps.Length == 1) m = c;
                    }
                messages[key] = m;
            }
            if (m != null) Invoke(m, b, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        internal static void RegisterAsset(ScriptableObject so)
        {
            assets.Add(so);
            so.awoken = so.running = true;
            Call(so, Cb.Awake);
            Call(so, Cb.OnEnable);
        }

        /// <summary>A component was added to a live GameObject.</summary>
        internal static void ComponentAdded(Component c)
        {
            c.OnComponentAdded();
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                if (c.go.activeInHierarchy) Enable(b);
            }
        }

        /// <summary>A freshly cloned hierarchy enters the world.</summary>
        internal static void RegisterTree(GameObject root)
        {
            var all = new List<GameObject>();
            Walk(root, all);
            gameObjects.AddRange(all);
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                {
                    c.OnComponentAdded();
                    if (c is MonoBehaviour b) behaviours.Add(b);
                }
            if (root.activeInHierarchy) HierarchyActiveChanged(root, true);
        }

        private static void Walk(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var child in g.transformField.children) Walk(child.go, all);
        }

        /// <summary>Awake (once) and OnEnable, or queue them while a scene is being built.</summary>
        private static void Enable(MonoBehaviour b)
        {
            if (deferDepth > 0)
            {
                deferred.Add(b);
                return;
            }
            if (b.destroyed || !b.go.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, Cb.Awake);
            }
            if (b.enabledField && !b.running && !b.destroyed && b.go.activeInHierarchy)
            {
                b.running = true;
                Call(b, Cb.OnEnable);
                if (!b.started) pendingStart.Add(b);
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            if (!b.running) return;
            b.running = false;
            Call(b, Cb.OnDisable);
        }

        internal static void FlushDeferred()
        {
            if (deferDepth > 0) return;
            var list = deferred.ToArray();
            deferred.Clear();
            foreach (var b in list) Enable(b);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.enabledField) Enable(b);
            else Disable(b);
        }

        /// <summary>The GameObject's activeInHierarchy flipped: walk its subtree (stopping at objects inactive by themselves).</summary>
        internal static void HierarchyActiveChanged(GameObject g, bool nowActive)
        {
            if (g.IsAsset || g.destroyed) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    if (nowActive) Enable(b);
                    else
                    {
                        Coroutines.Stop(b, null, null);
                        Disable(b);
                    }
                }
            foreach (var child in g.transformField.children.ToArray())
                if (child.go.activeSelf0) HierarchyActiveChanged(child.go, nowActive);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject g:
                    if (g.activeInHierarchy) HierarchyActiveChanged(g, false);
                    DestroyTree(g);
                    g.transformField.parentField?.children.Remove(g.transformField);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.", t);
                    break;
                case Component c:
                    if (c is MonoBehaviour b)
                    {
                        Coroutines.Stop(b, null, null);
                        Disable(b);
                        if (b.awoken) Call(b, Cb.OnDestroy);
                    }
                    c.destroyed = true;
                    c.go.components.Remove(c);
                    break;
                case ScriptableObject so:
                    if (so.running) Call(so, Cb.OnDisable);
                    Call(so, Cb.OnDestroy);
                    so.destroyed = true;
                    assets.Remove(so);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b && b.awoken && !b.destroyed)
                {
                    Coroutines.Stop(b, null, null);
                    Call(b, Cb.OnDestroy);
                }
            foreach (var child in g.transformField.children.ToArray()) DestroyTree(child.go);
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
        }

        /// <summary>Runs Start on behaviours enabled since the last pass.</summary>
        internal static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var b in list)
                {
                    if (b.started || !b.running || b.destroyed) continue;
                    b.started = true;
                    Call(b, Cb.Start);
                }
            }
        }

        /// <summary>
        /// Behaviours run in the order they were registered here, while Unity orders them by
        /// [DefaultExecutionOrder] and the project's script execution order.
        /// </summary>
        internal static void RunPhase(Cb cb)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && b.running && !b.destroyed && Method(b, cb) != null) Call(b, cb);
        }

        internal static void Prune()
        {
            gameObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void Clear()
        {
            foreach (var g in gameObjects.ToArray())
                if (!g.destroyed && g.transformField.parentField == null) DestroyNow(g);
            foreach (var so in assets.ToArray()) DestroyNow(so);
            gameObjects.Clear();
            behaviours.Clear();
            assets.Clear();
            pendingStart.Clear();
            deferred.Clear();
            deferDepth = 0;
        }
    }
}
