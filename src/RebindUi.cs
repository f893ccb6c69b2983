/*
 * Forwards rebind and reset requests for one serialized action binding to PlayerInput.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Prinetix.Swaperoo
{
    public class RebindUi : MonoBehaviour
    {
        [SerializeField] private InputActionReference inputActionReference;
        [SerializeField] private int bindingIndex;
        [SerializeField] private bool excludeMouse = true;

        public void Rebind()
        {
            // Only the action's name is passed, so the change applies to the action of that name
            // in PlayerInput's own controls.
            PlayerInput.Rebind(inputActionReference.action.name, bindingIndex, excludeMouse);
        }

        public void ResetBinding()
        {
            PlayerInput.ResetBinding(inputActionReference.action.name, bindingIndex);
        }
    }
}
