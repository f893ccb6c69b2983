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

        public string name { get; internal set; }
        public InputDevice device { get; internal set; }
        public string path => device == this ? "/" + name : device.path + "/" + name;

        /// <summary>Actuated at least halfway (Unity's default press point).</summary>
        internal bool isActuated => value.magnitude >= 0.5f;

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
        internal Keyboard()
        {
            // Only the keys added below exist, so a path that names another Unity keyboard key,
            // such as punctuation or the numpad, matches no control here and Queue throws for it.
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
        internal Mouse()
        {
            Add<Vector2Control>("position");
            Add<Vector2Control>("delta").resetsEachFrame = true;
            Add<Vector2Control>("scroll").resetsEachFrame = true;
            AddButtons("leftButton", "rightButton", "middleButton");
        }
    }

    public class Gamepad : InputDevice
    {
        internal Gamepad()
        {
            Add<Vector2Control>("leftStick");
            Add<Vector2Control>("rightStick");
            Add<Vector2Control>("dpad");
            AddButtons("buttonSouth", "buttonEast", "buttonWest", "buttonNorth", "leftShoulder", "rightShoulder",
                "leftTrigger", "rightTrigger", "startButton", "selectButton", "leftStickButton", "rightStickButton");
        }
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
    }

    public class Vector2Control : InputControl
    {
        /// <summary>Deltas (mouse movement, scroll) fall back to zero a frame after they were set.</summary>
        internal bool resetsEachFrame;
    }
}
