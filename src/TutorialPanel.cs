/*
 * Shows a localized tutorial message with an input glyph for the device the player is using. The
 * message is rebuilt when the panel opens and, while it stays open, whenever the active input
 * device changes. The glyph is a TextMeshPro sprite tag named by a device prefix plus inputKey.
 */
using Prinetix.LionLocalization;
using Prinetix.MangoMenus;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.UI;

namespace Prinetix.Swaperoo
{
    public class TutorialPanel : Panel
    {
        [SerializeField] private string messageKey;
        [SerializeField] private TextMeshProUGUI messageDisplay;
        [SerializeField] private string inputKey;

        private void Reset()
        {
            // Reset runs in the editor when the component is added or reset, so this only fills an
            // empty field.
            if (messageDisplay == null)
            {
                messageDisplay = GetComponentInChildren<TextMeshProUGUI>();
            }
        }

        
        private void OnEnable()
        {
            ActiveInputDevice.Changed += OnActiveInputDeviceChanged;
        }
        
        private void OnDisable()
        {
            ActiveInputDevice.Changed -= OnActiveInputDeviceChanged;
        }

        protected override void OpenPanelInternal(bool informListeners = true)
        {
            messageDisplay.text = Localization.GetString(messageKey, GetInputKeyString());
            base.OpenPanelInternal(informListeners);
        }
        
        private string GetInputKeyString()
        {
            var device = ActiveInputDevice.Device;

            if (device is Keyboard or Mouse)
            {
                return $"<sprite name=\"Keyboard_{inputKey}\">";
            }

            // DualShockGamepad is also a Gamepad, so it must be tested first or it would get the
            // XInput glyph.
            if (device is DualShockGamepad)
            {
                return $"<sprite name=\"DS_{inputKey}\">";
            }

            if (device is Gamepad)
            {
                return $"<sprite name=\"XInput_{inputKey}\">";
            }

            return string.Empty;
        }
        
        private void OnActiveInputDeviceChanged(InputDevice device, InputDeviceType type)
        {
            if(State != PanelState.Open)
                return;
            
            messageDisplay.text = Localization.GetString(messageKey, GetInputKeyString());
        }
    }
}
