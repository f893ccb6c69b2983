// Stand-in for Unity's Input System (UnityEngine.InputSystem): actions, maps, assets and bindings. An action
// follows the controls its bindings (override path if set, else path) point at, and raises its phases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    [Serializable]
    public struct InputBinding
    {
        public string name { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
        public string effectivePath => overridePath ?? path;

        public override string ToString() => $"{action}:{effectivePath}";
    }

    [Serializable]
    public sealed class InputAction
    {
        private readonly List<InputBinding> bindingList = new();
        private Vector2 value;
        private bool pressed;
        private long pressFrame = -1;
        private long performFrame = -1;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            if (binding != null)
                AddBinding(binding);
        }

        public event Action<CallbackContext> performed;

        public string name { get; }
        public Guid id { get; } = Guid.NewGuid();
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public IReadOnlyList<InputBinding> bindings => bindingList.AsReadOnly();
        public InputActionPhase phase { get; private set; }
        public bool enabled => phase != InputActionPhase.Disabled;
        public bool triggered => IsThisFrame(ref performFrame);

        public bool WasPressedThisFrame() => IsThisFrame(ref pressFrame);

        public bool IsInProgress()
        {
            InputSystem.Sync();
            return phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
        }

        /// <summary>Vector2 reads the value, float its x (a button's amount), bool whether it is pressed.</summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            InputSystem.Sync();
            // A float read of a two-axis binding gives its x here, and a bool read gives the press
            // state; Unity throws when the requested type does not match the bound control's value
            // type.
            object result = typeof(TValue) == typeof(Vector2) ? value
                : typeof(TValue) == typeof(float) ? value.x
                : typeof(TValue) == typeof(bool) ? pressed
                : throw new InvalidOperationException($"Cannot read {name} as {typeof(TValue).Name}.");
            return (TValue)result;
        }

        /// <summary>A control already held when the action is enabled counts as in progress, without callbacks.</summary>
        public void Enable()
        {
            if (enabled)
                return;
            phase = InputActionPhase.Waiting;
            InputSystem.enabledActions.Add(this);
            // The held state is taken over silently, and a held button even leaves the action
            // Performed. In Unity, button actions skip this initial-state check, and value actions
            // run it on the next update with started and performed callbacks.
            Evaluate(true);
        }

        public void Disable()
        {
            if (!enabled)
                return;
            Deactivate();
        }

        internal void Deactivate()
        {
            InputSystem.enabledActions.Remove(this);
            phase = InputActionPhase.Disabled;
            value = Vector2.zero;
            pressed = false;
            pressFrame = performFrame = -1;
        }

        /// <summary>
        /// The interactions and processors arguments are ignored and nothing is returned, while
        /// Unity applies both to the binding and returns a syntax object for chaining.
        /// </summary>
        public void AddBinding(string path, string interactions = null, string processors = null, string groups = null)
        {
            bindingList.Add(new InputBinding { path = path, name = "", groups = groups, action = name });
        }

        /// <summary>Only 2DVector composites: parts named up, down, left and right.</summary>
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            bindingList.Add(new InputBinding { path = composite, name = composite, isComposite = true, action = name });
            return new CompositeSyntax(this);
        }

        public readonly struct CompositeSyntax
        {
            private readonly InputAction action;

            internal CompositeSyntax(InputAction action)
            {
                this.action = action;
            }

            public CompositeSyntax With(string name, string binding, string groups = null)
            {
                action.bindingList.Add(new InputBinding
                {
                    path = binding, name = name, groups = groups, isPartOfComposite = true, action = action.name
                });
                return this;
            }
        }

        internal void SetOverride(int bindingIndex, string path)
        {
            InputBinding binding = bindingList[bindingIndex];
            binding.overridePath = path;
            bindingList[bindingIndex] = binding;
            if (enabled)
                Evaluate(false);
        }

        /// <summary>Recomputes the value from the bound controls and raises the phases that changed.</summary>
        internal void Evaluate(bool quiet)
        {
            Vector2 old = value;
            bool wasPressed = pressed;
            value = ComputeValue();
            pressed = value.magnitude >= 0.5f;

            if (quiet)
            {
                phase = value == Vector2.zero ? InputActionPhase.Waiting
                    : type == InputActionType.Button ? (pressed ? InputActionPhase.Performed : InputActionPhase.Waiting)
                    : InputActionPhase.Started;
                return;
            }

            long now = InputSystem.frame;
            if (pressed && !wasPressed)
                pressFrame = now;

            bool buttonLike = type == InputActionType.Button;
            // PassThrough goes down the value path here, so only the strongest binding counts; in
            // Unity, a pass-through action performs on every change of any bound control, with no
            // choosing between them.
            if (buttonLike ? pressed && !wasPressed : value != old && value != Vector2.zero)
            {
                performFrame = now;
                Raise(InputActionPhase.Performed, performed);
                phase = buttonLike ? InputActionPhase.Performed : InputActionPhase.Started;
            }
            else if (buttonLike ? wasPressed && !pressed : value != old)
            {
                phase = InputActionPhase.Waiting;
            }
        }

        private void Raise(InputActionPhase newPhase, Action<CallbackContext> callback)
        {
            phase = newPhase;
            try
            {
                callback?.Invoke(new CallbackContext(this));
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        /// <summary>The strongest of the bindings wins; a composite combines its parts.</summary>
        private Vector2 ComputeValue()
        {
            Vector2 best = Vector2.zero;
            for (int i = 0; i < bindingList.Count; i++)
            {
                InputBinding binding = bindingList[i];
                if (binding.isPartOfComposite)
                    continue;

                Vector2 candidate = Vector2.zero;
                if (binding.isComposite)
                {
                    for (int part = i + 1; part < bindingList.Count && bindingList[part].isPartOfComposite; part++)
                    {
                        float amount = Strongest(bindingList[part].effectivePath).magnitude;
                        candidate += amount * bindingList[part].name.ToLowerInvariant() switch
                        {
                            "up" => Vector2.up,
                            "down" => Vector2.down,
                            "left" => Vector2.left,
                            "right" => Vector2.right,
                            _ => Vector2.zero
                        };
                    }
                    if (candidate.magnitude > 1f)
                        candidate = candidate.normalized;
                }
                else
                {
                    candidate = Strongest(binding.effectivePath);
                }

                if (candidate.magnitude > best.magnitude)
                    best = candidate;
            }
            return best;
        }

        private static Vector2 Strongest(string path)
        {
            Vector2 best = Vector2.zero;
            foreach (InputControl control in InputSystem.Controls(path))
            {
                if (control.value.magnitude > best.magnitude)
                    best = control.value;
            }
            return best;
        }

        private bool IsThisFrame(ref long stamp)
        {
            InputSystem.Sync();
            return stamp == InputSystem.frame;
        }

        public readonly struct CallbackContext
        {
            internal CallbackContext(InputAction action)
            {
                this.action = action;
            }

            public InputAction action { get; }
        }
    }

    public sealed class InputActionMap : IEnumerable<InputAction>
    {
        private readonly List<InputAction> actionList = new();

        public InputActionMap(string name = null)
        {
            this.name = name;
        }

        public string name { get; }
        public Guid id { get; } = Guid.NewGuid();
        public bool enabled => actionList.Exists(action => action.enabled);

        public void Enable() => actionList.ForEach(action => action.Enable());
        public void Disable() => actionList.ForEach(action => action.Disable());

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            InputAction action = new InputAction(name, type, binding) { actionMap = this };
            actionList.Add(action);
            return action;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) =>
            actionList.Find(action => string.Equals(action.name, actionNameOrId, StringComparison.OrdinalIgnoreCase)
                || action.id.ToString() == actionNameOrId)
            ?? (throwIfNotFound ? throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'.") : null);

        public IEnumerator<InputAction> GetEnumerator() => actionList.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class InputActionAsset : ScriptableObject, IEnumerable<InputAction>
    {
        private readonly List<InputActionMap> maps = new();

        public void Enable() => maps.ForEach(map => map.Enable());
        public void Disable() => maps.ForEach(map => map.Disable());

        public InputActionMap AddActionMap(string name)
        {
            InputActionMap map = new InputActionMap(name);
            maps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) =>
            maps.Find(map => string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase) || map.id.ToString() == nameOrId)
            ?? (throwIfNotFound ? throw new ArgumentException($"No action map '{nameOrId}'.") : null);

        /// <summary>Takes "Map/Action" or a bare action name (the first map holding it wins).</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId.IndexOf('/');
            InputAction action = slash >= 0
                ? FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1))
                : maps.Select(map => map.FindAction(actionNameOrId)).FirstOrDefault(found => found != null);
            return action ?? (throwIfNotFound ? throw new ArgumentException($"No action '{actionNameOrId}'.") : null);
        }

        public IEnumerator<InputAction> GetEnumerator() => maps.SelectMany(map => map).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class InputActionReference : ScriptableObject
    {
        private InputAction m_Action;

        public InputAction action => m_Action;

        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.m_Action = action;
            return reference;
        }
    }
}
