// Stand-in for Unity's Input System (UnityEngine.InputSystem): binding overrides and interactive rebinding, which
// binds the next control pressed on any device.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path) =>
            action.SetOverride(bindingIndex, path);

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex) =>
            action.SetOverride(bindingIndex, null);

        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex) =>
            new RebindingOperation { action = action, bindingIndex = bindingIndex };

        public sealed class RebindingOperation : IDisposable
        {
            private readonly List<string> excludedPaths = new();
            private string cancelPath;
            private Action<RebindingOperation> onComplete;
            private Action<RebindingOperation> onCancel;

            public InputAction action { get; internal set; }
            public int bindingIndex { get; internal set; }
            public InputControl selectedControl { get; private set; }
            public bool started { get; private set; }

            /// <summary>A full path ("&lt;Mouse&gt;/leftButton") or a device layout ("Mouse") to ignore.</summary>
            public RebindingOperation WithControlsExcluding(string path)
            {
                excludedPaths.Add(path);
                return this;
            }

            public RebindingOperation WithCancelingThrough(string binding)
            {
                cancelPath = binding;
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                onCancel = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                if (action.enabled)
                    throw new InvalidOperationException($"Cannot rebind action '{action.name}' while it is enabled.");
                if (bindingIndex < 0 || bindingIndex >= action.bindings.Count)
                    throw new ArgumentOutOfRangeException(nameof(bindingIndex));
                started = true;
                InputSystem.rebinds.Add(this);
                return this;
            }

            public void Cancel()
            {
                if (!started)
                    return;
                Stop();
                onCancel?.Invoke(this);
            }

            public void Dispose() => Stop();

            private void Stop()
            {
                started = false;
                InputSystem.rebinds.Remove(this);
            }

            /// <summary>
            /// Composite parts and button actions take buttons; value actions take sticks and deltas.
            /// </summary>
            internal void OnControlPressed(InputControl control)
            {
                if (cancelPath != null && InputSystem.Matches(cancelPath, control))
                {
                    Cancel();
                    return;
                }
                if (excludedPaths.Exists(path => InputSystem.Matches(path, control) || control.device.IsLayout(path.Trim('<', '>', '/'))))
                    return;
                bool wantsButton = action.bindings[bindingIndex].isPartOfComposite || action.type == InputActionType.Button;
                // A value action refuses buttons here. Unity instead checks against the expected
                // control type of the action or composite part, and with none set it accepts any
                // control.
                if (wantsButton != control is ButtonControl)
                    return;

                selectedControl = control;
                action.ApplyBindingOverride(bindingIndex, $"<{control.device.baseLayout}>/{control.name}");
                Stop();
                onComplete?.Invoke(this);
            }
        }
    }
}
