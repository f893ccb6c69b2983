/*
 * Base class for swapable bombs. Detonate starts a coroutine that waits until no swap is running
 * and raises DetonationStarted. After CollisionCheckDelay it notifies each IBombTarget within
 * effectRadius that a ray can reach, then raises Detonated and disables the collider. After a
 * short delay it calls DisableBomb, which subclasses can override. Visual and animation listeners
 * subscribe to the two events to time their effects around the hit check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;

namespace Prinetix.Swaperoo
{
    public class Bomb : Swapable
    {
        [SerializeField]
        [Tooltip("This is the delay the bomb waits before it actual makes the collision overlay check with" +
            "other objects. The effects should have a little time to anticipate and reach the affected objects.")]
        private float CollisionCheckDelay = 0.3f;
        [SerializeField]
        private float effectRadius;
        [SerializeField]
        private LayerMask effectLayers;
        [SerializeField]
        private LayerMask blockingLayers;
        [SerializeField]
        private Collider collider;

        private const float DestroyDelay = 0.1f;
        
        /// <summary>
        /// Reused for every overlap query; at most 32 colliders are examined per detonation, and
        /// any further ones in range are ignored.
        /// </summary>
        private readonly Collider[] hitBuffer = new Collider[32];

        public event System.Action DetonationStarted;
        public event System.Action Detonated;
        
        public float EffectRadius => effectRadius;
        
        protected void Detonate()
        {
            StartCoroutine(DetonateImpl());
        }

        private IEnumerator DetonateImpl()
        {
            // Detonation is held back while a swap is in progress, so the blast happens at the
            // bomb's final position.
            while (Swapping)
            {
                yield return null;
            }
            
            DetonationStarted?.Invoke();
            
            yield return new WaitForSeconds(CollisionCheckDelay);
            
            int hitCount = Physics.OverlapSphereNonAlloc(transform.position, effectRadius, hitBuffer, effectLayers);

            for (int i = 0; i < hitCount; i++)
            {
                // Colliders in effectLayers without an IBombTarget component are skipped.
                if (!hitBuffer[i].TryGetComponent(out IBombTarget bombTarget))
                {
                    continue;
                }
                
                Vector3 closestPoint = hitBuffer[i].ClosestPoint(transform.position);
                // Line-of-sight test: the ray points at the target's nearest surface point and
                // stops at the first collider on blockingLayers within effectRadius. The target is
                // hit only if that first collider is its own, so a nearer blocker shields it, and
                // a target not on blockingLayers is never hit.
                if (Physics.Raycast(new Ray
                {
                    origin = transform.position, 
                    direction = closestPoint - transform.position
                }, out RaycastHit hit, effectRadius, blockingLayers))
                {
                    if (hit.collider == hitBuffer[i])
                    {
                        bombTarget.OnBombDetonated(this);
                    }
                }
            }
            
            Detonated?.Invoke();

            // The spent bomb's collider is switched off for the rest of its lifetime.
            DisableSwapableCollider();

            yield return new WaitForSeconds(DestroyDelay);
            DisableBomb();
        }

        private void DisableSwapableCollider()
        {
            collider.enabled = false;
        }

        protected virtual void DisableBomb()
        {
            gameObject.SetActive(false);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireSphere(transform.position, effectRadius);
        }
    }
}
