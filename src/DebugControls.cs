/*
 * Enables the two serialized cursor input actions while this component is enabled and disables
 * them again when it is disabled, so they respond only during that time.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Prinetix.Swaperoo
{
    public class DebugControls : MonoBehaviour
    {
        [SerializeField] InputAction freeCursorAction;
        [SerializeField] InputAction lockCursorAction;

        private void OnEnable()
        {
            freeCursorAction.Enable();
            lockCursorAction.Enable();
        }

        private void OnDisable()
        {
            freeCursorAction.Disable();
            lockCursorAction.Disable();
        }
        void Update()
        {
        }
    }
}
