/*
 * Spawns a detonation effect at this object when the bomb starts detonating, posts its sound on
 * the spawned object, scales it to the blast size and removes it after seven seconds.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class BombDetonationVisuals : MonoBehaviour
    {
        [SerializeField]
        private Bomb bomb;
        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private AK.Wwise.Event soundEvent;

        private void OnEnable()
        {
            bomb.DetonationStarted += OnDetonationStarted;
        }

        private void OnDisable()
        {
            bomb.DetonationStarted -= OnDetonationStarted;
        }

        private void OnDetonationStarted()
        {
            GameObject detonation = Instantiate(prefab, transform.position, Quaternion.identity);
            soundEvent.Post(detonation);
            // The scale equals the blast diameter: a radius of 3 gives a uniform scale of 6.
            detonation.transform.localScale = Vector3.one * bomb.EffectRadius * 2;

            Destroy(detonation, 7f);
        }
    }
}
