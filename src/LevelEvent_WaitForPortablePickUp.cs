/*
 * Level-sequence step that blocks until the configured portable object is picked up, polling a
 * flag once per frame.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelEvent_WaitForPortablePickUp : LevelEvent
    {
        [SerializeField] private PortableObject portableObject;

        private bool pickedUp;

        protected override IEnumerator Execute()
        {
            portableObject.PickedUp += OnPickedUp;
            // Seeding from IsPickedUp lets the step end on its first check when the object is
            // already held, without waiting for a new PickedUp event.
            pickedUp = portableObject.IsPickedUp;

            while (!pickedUp)
            {
                yield return null;
            }

            portableObject.PickedUp -= OnPickedUp;
        }

        private void OnPickedUp(PortableObject obj)
        {
            pickedUp = true;
        }
    }
}
