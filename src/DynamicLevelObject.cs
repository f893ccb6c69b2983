/*
 * Reports when this collider starts and stops touching colliders tagged as movable geometry,
 * through two static events that pass this object's collider. A contact counter makes the enter
 * event fire only for the first contact and the exit event only when the last contact ends, so
 * touching several movable pieces at once still produces a single enter/exit pair.
 */
using Cinemachine;
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class DynamicLevelObject : MonoBehaviour
    {
        public static event Action<Collider> MovableGeometryCollisionEnter;
        public static event Action<Collider> MovableGeometryCollisionExit;

        [SerializeField]
        private ScriptableTag movableGeometryTag;

        [SerializeField]
        private Collider coll;

        /// <summary>
        /// Number of tagged contacts currently touching; the events fire only on the 0→1 and 1→0
        /// transitions.
        /// </summary>
        private int collisionCount;

        private void Reset()
        {
            if (coll == null)
            {
                coll = GetComponent<Collider>();
            }
        }

        private void OnCollisionEnter(Collision other)
        {
            if (other.collider.IsTaggedAs(movableGeometryTag))
            {
                if (collisionCount == 0)
                {
                    MovableGeometryCollisionEnter?.Invoke(coll);
                }

                collisionCount++;
            }
        }

        private void OnCollisionExit(Collision other)
        {
            if (other.collider.IsTaggedAs(movableGeometryTag))
            {
                collisionCount--;

                if (collisionCount == 0)
                {
                    MovableGeometryCollisionExit?.Invoke(coll);
                }
            }
        }
    }
}
