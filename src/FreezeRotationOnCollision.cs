/*
 * Freezes the Rigidbody's rotation while it touches at least one collider with the given tag and
 * unfreezes it when that contact count drops to zero. Counting enters and exits keeps rotation
 * frozen until the last tagged contact ends.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class FreezeRotationOnCollision : MonoBehaviour
    {
        [SerializeField]
        private ScriptableTag collisionTag;
        [SerializeField]
        private Rigidbody rb;

        private int collisionCount;
        
        private void OnCollisionEnter(Collision other)
        {
            if (other.collider.IsTaggedAs(collisionTag))
            {
                collisionCount++;
            }

            if (collisionCount > 0)
            {
                rb.freezeRotation = true;
            }
        }

        private void OnCollisionExit(Collision other)
        {
            if (other.collider.IsTaggedAs(collisionTag))
            {
                collisionCount--;
            }

            if (collisionCount <= 0)
            {
                rb.freezeRotation = false;
            }
        }
    }
}
