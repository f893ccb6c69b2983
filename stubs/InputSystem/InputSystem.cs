// Stand-in for Unity's Input System (UnityEngine.InputSystem): the device list, the queue of control changes the
// host or a test makes through InputDriver, and the processing that feeds events, actions and rebinds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private struct Change
        {
            public InputControl control;
            public Vector2 value;
            public long due;
            public bool automatic;
        }

        internal static readonly Keyboard keyboard = new Keyboard();
        internal static readonly Mouse mouse = new Mouse();
        private static readonly InputDevice[] deviceList = { keyboard, mouse, new Gamepad(), new DualShockGamepad() };

        private static readonly List<Change> pending = new();
        internal static readonly List<InputAction> enabledActions = new();
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> rebinds = new();
        private static bool processing;
        private static int generation;

        static InputSystem()
        {
            EngineLoop.FrameTick += Sync;
            EngineLoop.Resetting += ResetAll;
        }

        /// <summary>Raised for every processed control change, before actions see it.</summary>
        public static event Action<InputEventPtr, InputDevice> onEvent;

        /// <summary>The current frame, distinct across engine resets (frame stamps of old runs never match).</summary>
        internal static long frame => ((long)generation << 32) + Time.frameCount;

        /// <summary>
        /// Applies the queued changes that are due. The loop has no hook before Update, so this runs lazily whenever
        /// input is read, and at the latest in the frame's FrameTick: a change made in frame N shows in frame N + 1.
        /// </summary>
        internal static void Sync()
        {
            if (processing || pending.Count == 0)
                return;

            processing = true;
            try
            {
                long now = frame;
                for (int i = 0; i < pending.Count;)
                {
                    Change change = pending[i];
                    if (change.due > now)
                    {
                        i++;
                        continue;
                    }
                    pending.RemoveAt(i);
                    Apply(change.control, change.value, now);
                }
            }
            finally
            {
                processing = false;
            }
        }

        private static void Apply(InputControl control, Vector2 value, long now)
        {
            Vector2 old = control.value;
            // A delta set again, even to the same value, falls back to zero the frame after.
            if (control is Vector2Control { resetsEachFrame: true } && value != Vector2.zero)
                pending.Add(new Change { control = control, value = Vector2.zero, due = now + 1, automatic = true });
            if (old == value)
                return;

            bool wasActuated = control.isActuated;
            control.value = value;
            if (control.isActuated && !wasActuated)
                control.pressFrame = now;

            onEvent?.Invoke(new InputEventPtr(control, old), control.device);
            foreach (InputAction action in enabledActions.ToArray())
                action.Evaluate(false);
            if (control.pressFrame == now)
            {
                foreach (var rebind in rebinds.ToArray())
                    rebind.OnControlPressed(control);
            }
        }

        internal static void Queue(string path, Vector2 value, int delay)
        {
            InputControl control = Controls(path).FirstOrDefault()
                ?? throw new ArgumentException($"No control matches the path '{path}'.", nameof(path));

            // A value set by hand replaces the automatic return of a delta to zero.
            pending.RemoveAll(change => change.automatic && change.control == control);
            pending.Add(new Change { control = control, value = value, due = frame + delay });
        }

        /// <summary>All controls matching a binding path of the form "&lt;Layout&gt;/control".</summary>
        internal static IEnumerable<InputControl> Controls(string path)
        {
            if (!TrySplit(path, out string layout, out string name))
                yield break;
            foreach (InputDevice device in deviceList)
            {
                InputControl control = device.IsLayout(layout) ? device.Find(name) : null;
                if (control != null)
                    yield return control;
            }
        }

        internal static bool Matches(string path, InputControl control) =>
            TrySplit(path, out string layout, out string name) && control.device.IsLayout(layout)
            && string.Equals(control.name, name, StringComparison.OrdinalIgnoreCase);

        private static bool TrySplit(string path, out string layout, out string name)
        {
            int slash = path == null ? -1 : path.IndexOf('/');
            layout = slash < 0 ? null : path.Substring(0, slash).Trim('<', '>');
            name = slash < 0 ? null : path.Substring(slash + 1);
            return slash >= 0;
        }

        private static void ResetAll()
        {
            pending.Clear();
            rebinds.Clear();
            foreach (InputAction action in enabledActions.ToArray())
                action.Deactivate();
            foreach (InputDevice device in deviceList)
            {
                foreach (InputControl control in device.allControls)
                    control.value = Vector2.zero;
            }
            generation++;
        }
    }

    /// <summary>
    /// Not a Unity API: the host's and tests' hands on the devices. Paths name a device layout and a control, e.g.
    /// "&lt;Keyboard&gt;/space", "&lt;Mouse&gt;/delta", "&lt;Gamepad&gt;/leftStick", "&lt;DualShockGamepad&gt;/buttonSouth".
    /// Changes show from the next frame on.
    /// </summary>
    public static class InputDriver
    {
        public static void Press(string path) => InputSystem.Queue(path, Vector2.right, 1);

        public static void Release(string path) => InputSystem.Queue(path, Vector2.zero, 1);

        /// <summary>Pressed in the next frame, released in the one after.</summary>
        public static void Tap(string path)
        {
            InputSystem.Queue(path, Vector2.right, 1);
            InputSystem.Queue(path, Vector2.zero, 2);
        }

        public static void SetValue(string path, Vector2 value) => InputSystem.Queue(path, value, 1);
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public struct StateEvent
    {
        public const int Type = 0x53544154;
    }

    /// <summary>One processed control change.</summary>
    public readonly struct InputEventPtr
    {
        private readonly InputControl control;
        private readonly Vector2 oldValue;

        internal InputEventPtr(InputControl control, Vector2 oldValue)
        {
            this.control = control;
            this.oldValue = oldValue;
        }

        public int type => StateEvent.Type;

        public IEnumerable<InputControl> EnumerateChangedControls(InputDevice device = null, float magnitudeThreshold = 0f)
        {
            bool changed = (device == null || device == control.device)
                && (control.value - oldValue).magnitude > magnitudeThreshold;
            return changed ? new[] { control } : Array.Empty<InputControl>();
        }
    }
}
