/*
 * Drives the emission animation from the nearest PortableObject in this object's parents: pick-up
 * animates to full emission alpha and drop animates to the dropped alpha. If no PortableObject is
 * found, the component does nothing, and the handlers are removed in OnDestroy.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PortableObjectEmissionAnimation : EmissionAnimation
    {
        private PortableObject portableObject;

        protected override void Start()
        {
            base.Start();

            // GetComponentInParent checks this GameObject first, then its ancestors.
            portableObject = GetComponentInParent<PortableObject>();

            if (portableObject)
            {
                portableObject.PickedUp += AnimateToPickedUpPortable;
                portableObject.Dropped += AnimateToDroppedPortable;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (portableObject)
            {
                portableObject.PickedUp -= AnimateToPickedUpPortable;
                portableObject.Dropped -= AnimateToDroppedPortable;
            }
        }

        private void AnimateToPickedUpPortable(PortableObject _)
        {
            AnimateToPickedUp();
        }

        private void AnimateToDroppedPortable(PortableObject _)
        {
            AnimateToDropped();
        }
    }
}
