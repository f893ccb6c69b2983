using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelEvent_WaitForRespawnablePickUp : LevelEvent
    {
        [SerializeField] private Respawner respawner;
        private bool pickedUp;

        /// <summary>
        /// The spawned objects are tracked from level initialization onward, because Execute needs
        /// the ones that were spawned before the event ran.
        /// </summary>
        protected override void OnInitialize(LevelLoadedArgs args)
        {
            respawner.Spawned += OnObjectSpawned;
        }

        protected override IEnumerator Execute()
        {
            // Waits for a pick-up of the copy the respawner handed on last, even one spawned
            // during the wait.
            pickedUp = false;

            while (!pickedUp)
            {
                yield return null;
            }
        }

        private void OnObjectSpawned(GameObject spawnedObject)
        {
            // The spawned object needs a PortableObject component.
            spawnedObject.GetComponent<PortableObject>().PickedUp += OnObjectPickedUp;
        }

        private void OnObjectPickedUp(PortableObject obj)
        {
            pickedUp = true;
        }
    }
}
