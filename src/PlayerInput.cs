/*
 * Wraps a generated input actions class as a singleton, exposes gameplay inputs as static
 * properties and lets other code toggle the gameplay, look and UI maps. It also runs interactive
 * rebinding. Rebind checks the action and binding index, then disables the action while listening.
 * On completion or cancel it enables the action again, and on completion it stores overridden
 * paths in PlayerPrefs. RebindCompleted reports the outcome. Stored overrides are applied in
 * Awake, before the maps are enabled.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Handles all input mapping for the game.
    /// </summary>
    public class PlayerInput : MonoSingleton<PlayerInput>
    {
        /// <summary>
        /// These static accessors all read from the singleton instance; triggered is true only in
        /// the frame in which the action fired.
        /// </summary>
        public static Vector2 Move => instance.controls.Main.Move.ReadValue<Vector2>();
        public static Vector2 Look => GetLookInput();
        public static bool Jump => instance.controls.Main.Jump.triggered;
        public static bool PickUp => instance.controls.Main.PickUp.triggered;
        public static bool ObjectSwap => instance.controls.Main.ObjectSwap.triggered;
        public static bool PlayerSwap => instance.controls.Main.PlayerSwap.triggered;
        public static bool ReloadLevel => instance.controls.Main.ReloadLevel.triggered;

        private global::PlayerControls controls;

        public static event Action<bool> RebindCompleted;
        public static event Action<InputAction, int> RebindStarted;

        protected override void Awake()
        {
            base.Awake();
            // The controls are created and the saved overrides applied here, so both exist before
            // OnEnable enables the main map.
            controls = new global::PlayerControls();
            LoadBindingOverrides();
        }

        private void OnEnable()
        {
            // Only the main map is enabled here; UI input stays off until SetUIInput turns it on.
            controls.Main.Enable();
        }

        private void OnDisable()
        {
            // Disables every map of the controls, including UI.
            controls.Disable();
        }

        /// <summary>
        /// Toggles the gameplay input map that handles character movement.
        /// </summary>
        /// <param name="enabled">The state of the input map.</param>
        public static void SetGameplayInputMap(bool enabled)
        {
            var main = instance.controls.Main;

            if (enabled)
            {
                main.Enable();
            }
            else
            {
                main.Disable();
            }
        }

        /// <summary>
        /// Enables or disables the look input used for camera control.
        /// </summary>
        /// <param name="enabled">True to enable look input, false to disable.</param>
        public static void SetLookInput(bool enabled)
        {
            // Only the look action is toggled, so movement and the other main actions keep their
            // state.
            var look = instance.controls.Main.Look;
            if (enabled)
            {
                look.Enable();
            }
            else
            {
                look.Disable();
            }
        }

        public static void SetUIInput(bool enabled)
        {
            var ui = instance.controls.UI;

            if (enabled)
            {
                ui.Enable();
            }
            else
            {
                ui.Disable();
            }
        }

        public static void Rebind(string actionName, int bindingIndex, bool excludeMouse = true)
        {
            if (instance.TryGetBinding(actionName, bindingIndex, out InputAction action))
                StartRebindOperation(action, bindingIndex, excludeMouse);
        }

        public static void ResetBinding(string actionName, int bindingIndex)
        {
            // Only bindings with a stored override are reset; both the live override and its
            // PlayerPrefs entry are removed.
            if (!instance.TryGetBinding(actionName, bindingIndex, out InputAction action))
                return;

            string persistentKey = GetPersistentKey(action, bindingIndex);
            if (!PlayerPrefs.HasKey(persistentKey)) 
                return;

            action.RemoveBindingOverride(bindingIndex);
            PlayerPrefs.DeleteKey(persistentKey);

            Debug.Log($"[PlayerInput] Binding for action {action.name} with index {bindingIndex} reset.");
        }

        private bool TryGetBinding(string actionName, int bindingIndex, out InputAction action)
        {
            // Passing false makes FindAction return null instead of throwing when no action
            // matches.
            action = controls.asset.FindAction(actionName, false);

            if (action == null)
            {
                Debug.LogError($"[PlayerInput] Could not find action {actionName}");
                return false;
            }

            // The index is into action.bindings, which for a composite holds the composite entry
            // followed by its parts.
            if (bindingIndex < 0 || bindingIndex >= action.bindings.Count)
            {
                Debug.LogError($"[PlayerInput] Binding index {bindingIndex} does not exist for action {actionName}.");
                return false;
            }

            return true;
        }

        private static void StartRebindOperation(InputAction action, int bindingIndex, bool excludeMouse = true)
        {
            // The action must be disabled while interactive rebinding runs; the complete and
            // cancel handlers enable it again.
            action.Disable();
            Debug.Log($"[PlayerInput] Starting rebind operation for action {action.name} with binding {bindingIndex}");

            var rebind = action.PerformInteractiveRebinding(bindingIndex);
            rebind.OnComplete(OnRebindComplete);
            rebind.OnCancel(OnRebindCancel);
            // Pressing Escape cancels the rebind instead of becoming the new binding.
            rebind.WithCancelingThrough("<Keyboard>/escape");

            // Excluding Mouse keeps mouse controls from being picked as the new binding.
            if (excludeMouse) 
                rebind.WithControlsExcluding("Mouse");

            rebind.Start();
            RebindStarted?.Invoke(action, bindingIndex);
        }

        private static void OnRebindComplete(InputActionRebindingExtensions.RebindingOperation operation)
        {
            Debug.Log($"[PlayerInput] Rebind operation for action {operation.action.name} completed. New binding: {operation.selectedControl}");
            operation.action.Enable();
            SaveBindingOverride(operation.action);
            // The operation is disposed in both outcomes, because each rebind creates a new one.
            operation.Dispose();

            RebindCompleted?.Invoke(true);
        }

        private static void OnRebindCancel(InputActionRebindingExtensions.RebindingOperation operation)
        {
            Debug.Log($"[PlayerInput] Rebind operation for action {operation.action.name} canceled.");
            operation.action.Enable();
            operation.Dispose();

            RebindCompleted?.Invoke(false);
        }

        /// <summary>
        /// Writes every overridden binding of the action, not only the one that was just rebound.
        /// </summary>
        private static void SaveBindingOverride(InputAction action)
        {
            for (int bindingIndex = 0; bindingIndex < action.bindings.Count; ++bindingIndex)
            {
                InputBinding binding = action.bindings[bindingIndex];
                if (binding.overridePath == null)
                    continue;

                PlayerPrefs.SetString(GetPersistentKey(action, bindingIndex), binding.overridePath);
            }
        }

        private void LoadBindingOverrides()
        {
            // Walks all actions in all maps; a key exists only for bindings that were saved
            // earlier.
            foreach (InputAction action in controls)
            {
                for (int bindingIndex = 0; bindingIndex < action.bindings.Count; ++bindingIndex)
                {
                    string persistentKey = GetPersistentKey(action, bindingIndex);
                    if (PlayerPrefs.HasKey(persistentKey))
                    {
                        string path = PlayerPrefs.GetString(persistentKey);
                        action.ApplyBindingOverride(bindingIndex, path);
                    }
                }
            }
        }

        /// <summary>
        /// Key is map name + action name + binding index with no separator; binding names are
        /// empty outside composites, so only the index tells an action's bindings apart.
        /// </summary>
        private static string GetPersistentKey(InputAction action, int bindingIndex) =>
            action.actionMap.name + action.name + bindingIndex;

        private static Vector2 GetLookInput()
        {
            Vector2 input = instance.controls.Main.Look.ReadValue<Vector2>();

            // Gamepad stick values are scaled by frame time, so a full deflection at 60 fps gives
            // about 0.0167 per frame. Values from other devices are returned as read.
            if (ActiveInputDevice.Type == InputDeviceType.Gamepad)
            {
                return input * Time.deltaTime;
            }
            else
            {
                return input;
            }
        }
    }
}
