/*
 * Tutorial action met by one input action: starting to listen enables that action and subscribes
 * to performed, and the flag stays set once raised.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Prinetix.Swaperoo
{
    public class TutorialInputAction : TutorialAction
    {
        [SerializeField] private InputActionReference playerActionRef;

        private bool actionPerformed;

        public override bool WasPerformed()
        {
            return actionPerformed;
        }

        public override void StartListenForAction()
        {
            playerActionRef.action.Enable();
            playerActionRef.action.performed += OnInputActionPerformed;

            // An action already in progress when listening starts, such as a held button, counts
            // as performed without waiting for a new callback.
            if (playerActionRef.action.IsInProgress())
            {
                actionPerformed = true;
            }
        }

        public override void StopListenForAction()
        {
            playerActionRef.action.performed -= OnInputActionPerformed;
        }

        private void OnInputActionPerformed(InputAction.CallbackContext context)
        {
            // Logs only the first performance; later ones just keep the flag set.
            if (!actionPerformed)
            {
                Debug.Log("[Player Action] Input action performed.");
            }

            actionPerformed = true;
        }
    }
}
