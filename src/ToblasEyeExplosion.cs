/*
 * On its first frame it posts its sound and detonates each child ExplodingPiece from this object's
 * position with 1f. It then destroys itself ten seconds later.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class ToblasEyeExplosion : MonoBehaviour
    {
        [SerializeField] private AK.Wwise.Event soundEvent;

        private void Start()
        {
            soundEvent.Post(gameObject);
            
            foreach (var explodingPiece in GetComponentsInChildren<ExplodingPiece>())
            {
                explodingPiece.OnDetonate(transform.position, 1f);
            }
            
            Destroy(gameObject, 10f);
        }
    }
}
