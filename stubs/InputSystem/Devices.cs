// Stand-in for Unity's Input System (UnityEngine.InputSystem): the devices and their controls. Nothing reads
// hardware; the host or a test sets control values through InputDriver.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        internal Vector2 value;
        internal long pressFrame = -1;
        internal long releaseFrame = -1;

        public string name { get; internal set; }
        public InputDevice device { get; internal set; }
        public string displayName => char.ToUpperInvariant(name[0]) + name.Substring(1);
        public string path => device == this ? "/" + name : device.path + "/" + name;

        /// <summary>Actuated at least halfway (Unity's default press point).</summary>
        internal bool isActuated => value.magnitude >= 0.5f;

        public float EvaluateMagnitude()
        {
            InputSystem.Sync();
            return value.magnitude;
        }

        public override string ToString() => $"{GetType().Name}:{path}";
    }

    public class InputDevice : InputControl
    {
        private readonly Dictionary<string, InputControl> controls = new(StringComparer.OrdinalIgnoreCase);

        internal InputDevice()
        {
            device = this;
            name = GetType().Name;
        }

        public IEnumerable<InputControl> allControls => controls.Values;

        public InputControl this[string controlName] =>
            controls.TryGetValue(controlName, out InputControl control) ? control
                : throw new KeyNotFoundException($"{name} has no control '{controlName}'.");

        internal InputControl Find(string controlName) => controls.GetValueOrDefault(controlName);

        internal T Add<T>(string controlName) where T : InputControl, new()
        {
            T control = new T { name = controlName, device = this };
            controls[controlName] = control;
            return control;
        }

        internal void AddButtons(params string[] names)
        {
            foreach (string buttonName in names)
                Add<ButtonControl>(buttonName);
        }

        internal ButtonControl Button(string controlName) => (ButtonControl)this[controlName];
        internal Vector2Control Stick(string controlName) => (Vector2Control)this[controlName];

        /// <summary>True when the device is of the named layout or derives from it ("Gamepad" for a DualShock).</summary>
        internal bool IsLayout(string layout)
        {
            for (Type type = GetType(); type != typeof(InputControl); type = type.BaseType)
            {
                if (string.Equals(type.Name, layout, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>The most general layout below InputDevice, used when a rebind writes a path.</summary>
        internal string baseLayout
        {
            get
            {
                Type type = GetType();
                while (type.BaseType != typeof(InputDevice))
                    type = type.BaseType;
                return type.Name;
            }
        }
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current => InputSystem.keyboard;

        internal Keyboard()
        {
            for (char c = 'a'; c <= 'z'; c++)
                AddButtons(c.ToString());
            for (int i = 0; i < 10; i++)
                AddButtons("digit" + i);
            for (int i = 1; i <= 12; i++)
                AddButtons("f" + i);
            AddButtons("space", "enter", "escape", "tab", "backspace", "leftShift", "rightShift", "leftCtrl",
                "rightCtrl", "leftAlt", "rightAlt", "upArrow", "downArrow", "leftArrow", "rightArrow");
        }
    }

    public class Mouse : InputDevice
    {
        public static Mouse current => InputSystem.mouse;

        internal Mouse()
        {
            Add<Vector2Control>("position");
            Add<Vector2Control>("delta").resetsEachFrame = true;
            Add<Vector2Control>("scroll").resetsEachFrame = true;
            AddButtons("leftButton", "rightButton", "middleButton");
        }

        public Vector2Control position => Stick("position");
        public Vector2Control delta => Stick("delta");
        public Vector2Control scroll => Stick("scroll");
        public ButtonControl leftButton => Button("leftButton");
        public ButtonControl rightButton => Button("rightButton");
        public ButtonControl middleButton => Button("middleButton");
    }

    public class Gamepad : InputDevice
    {
        /// <summary>The gamepad used last (the plain gamepad until another one is used).</summary>
        public static Gamepad current => InputSystem.currentGamepad;

        internal Gamepad()
        {
            Add<Vector2Control>("leftStick");
            Add<Vector2Control>("rightStick");
            Add<Vector2Control>("dpad");
            AddButtons("buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "leftShoulder", "rightShoulder",
                "leftTrigger", "rightTrigger", "startButton", "selectButton", "leftStickButton", "rightStickButton");
        }

        public Vector2Control leftStick => Stick("leftStick");
        public Vector2Control rightStick => Stick("rightStick");
        public Vector2Control dpad => Stick("dpad");
        public ButtonControl buttonSouth => Button("buttonSouth");
        public ButtonControl buttonEast => Button("buttonEast");
        public ButtonControl buttonWest => Button("buttonWest");
        public ButtonControl buttonNorth => Button("buttonNorth");
        public ButtonControl leftTrigger => Button("leftTrigger");
        public ButtonControl rightTrigger => Button("rightTrigger");
        public ButtonControl startButton => Button("startButton");
        public ButtonControl selectButton => Button("selectButton");
    }
}

namespace UnityEngine.InputSystem.DualShock
{
    public class DualShockGamepad : Gamepad
    {
        internal DualShockGamepad()
        {
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        public bool isPressed => ReadValue() >= 0.5f;
        public bool wasPressedThisFrame => InputSystem.IsThisFrame(this, true);
        public bool wasReleasedThisFrame => InputSystem.IsThisFrame(this, false);

        public float ReadValue()
        {
            InputSystem.Sync();
            return value.x;
        }
    }

    public class Vector2Control : InputControl
    {
        /// <summary>Deltas (mouse movement, scroll) fall back to zero a frame after they were set.</summary>
        internal bool resetsEachFrame;

        public Vector2 ReadValue()
        {
            InputSystem.Sync();
            return value;
        }
    }
}
