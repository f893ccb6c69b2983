/*
 * Tutorial action completed when the assigned portable object raises PickedUp while subscribed;
 * the flag is never reset, so WasPerformed keeps returning true afterwards.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class TutorialPickUpAction : TutorialAction
    {
        [SerializeField] private PortableObject objectToPickUp;

        private bool pickUpPerformed;

        public override bool WasPerformed()
        {
            return pickUpPerformed;
        }

        public override void StartListenForAction()
        {
            objectToPickUp.PickedUp += OnPickUp;
        }

        public override void StopListenForAction()
        {
            objectToPickUp.PickedUp -= OnPickUp;
        }

        private void OnPickUp(PortableObject pickedUpObject)
        {
            pickUpPerformed = true;
        }
    }
}
