/*
 * Adds a press check to input action references that tolerates missing references.
 */
using UnityEngine.InputSystem;

namespace Prinetix.Swaperoo
{
    public static class InputExtensions
    {
        public static bool WasPressed(this InputActionReference actionReference)
        {
            // Short-circuits, so a missing reference or action yields false instead of throwing.
            return actionReference != null
                && actionReference.action != null
                && actionReference.action.WasPressedThisFrame();
        }
    }
}
