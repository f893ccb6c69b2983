/*
 * Tutorial action completed by an interaction with the assigned signal button while subscribed to
 * its InstanceInteracted event; the flag is never reset.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class TutorialSignalButtonAction : TutorialAction
    {
        [SerializeField] private SignalButton signalButton;

        private bool interacted;

        private void OnDestroy()
        {
            // Unsubscribes on destroy so a button outliving this component stops calling it;
            // removing a handler that was never added has no effect.
            signalButton.InstanceInteracted -= OnSignalButtonInteracted;
        }

        public override void StartListenForAction()
        {
            signalButton.InstanceInteracted += OnSignalButtonInteracted;
        }

        public override void StopListenForAction()
        {
            signalButton.InstanceInteracted -= OnSignalButtonInteracted;
        }

        public override bool WasPerformed()
        {
            return interacted;
        }

        private void OnSignalButtonInteracted(SignalButton button)
        {
            interacted = true;
        }
    }
}
