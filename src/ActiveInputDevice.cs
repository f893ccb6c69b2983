/*
 * Tracks which kind of input device the player last used by watching every Input System event. An
 * event replaces the stored device, and raises Changed, only when it comes from a different device
 * category and, for state events, actually moves a control past the threshold. Device stays null
 * until the first accepted event, and Type is worked out again on each read.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

namespace Prinetix.Swaperoo
{
    public class ActiveInputDevice : MonoSingleton<ActiveInputDevice>
    {
        [SerializeField] private float eventMagnitudeThreshold = 0.001f;

        public static Action<InputDevice, InputDeviceType> Changed;

        private InputDevice activeInputDevice;

        public static InputDevice Device => instance.activeInputDevice;
        public static InputDeviceType Type => GetDeviceTypeFromDevice(Device);

        private void OnEnable() => InputSystem.onEvent += OnInputSystemEvent;
        private void OnDisable() => InputSystem.onEvent -= OnInputSystemEvent;

        private void OnInputSystemEvent(InputEventPtr eventPtr, InputDevice device)
        {
            InputDeviceType currentInputDeviceType = GetDeviceTypeFromDevice(activeInputDevice);
            InputDeviceType newInputDeviceType = GetDeviceTypeFromDevice(device);

            // Devices of the same category never replace each other, so going from keyboard to
            // mouse, or between two gamepads, leaves Device as it was. An event from an Unknown
            // device while Device is still null is dropped too.
            if (currentInputDeviceType == newInputDeviceType)
                return;

            if(eventPtr.type == StateEvent.Type)
            {
                // Early exit if state event did not contain noticeable changes.
                if(!eventPtr.EnumerateChangedControls(device, eventMagnitudeThreshold).Any())
                    return;
            }

            activeInputDevice = device;

            Debug.Log($"[PlayerInputDevice] Active input device changed: {newInputDeviceType.ToString()}");
            Changed?.Invoke(device, newInputDeviceType);

        }

        /// <summary>
        /// A null device matches no type pattern and falls through to Unknown.
        /// </summary>
        private static InputDeviceType GetDeviceTypeFromDevice(InputDevice device)
        {
            return device switch
            {
                Keyboard => InputDeviceType.KeyboardMouse,
                Mouse => InputDeviceType.KeyboardMouse,
                Gamepad => InputDeviceType.Gamepad,
                _ => InputDeviceType.Unknown
            };
        }
    }
}
