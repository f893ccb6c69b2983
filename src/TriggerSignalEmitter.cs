/*
 * Emits true while at least one collider whose tags match the filter is inside a ReliableTrigger,
 * and false once the tracked set is empty. It raises enter and exit events for the colliders that
 * pass the filter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    [RequireComponent(typeof(ReliableTrigger))]
    public class TriggerSignalEmitter : SignalEmitter
    {
        /// <summary>
        /// This is raised only for colliders that pass IsValidTrigger.
        /// </summary>
        public event Action<Collider> ValidColliderEnter;
        public event Action<Collider> ValidColliderExit;
        
        [SerializeField] private ScriptableTag[] triggerTags;

        /// <summary>
        /// A collider that enters twice is added twice. Each exit removes one entry, so both exits
        /// are needed before the signal can drop.
        /// </summary>
        private readonly List<Collider> currentColliders = new();
        private ReliableTrigger reliableTrigger;

        private void OnEnable()
        {
            // RequireComponent makes sure this component exists.
            reliableTrigger = GetComponent<ReliableTrigger>();
            
            reliableTrigger.TriggerEnter += OnReliableTriggerEnter;
            reliableTrigger.TriggerExit += OnReliableTriggerExit;
        }

        private void OnDisable()
        {
            reliableTrigger.TriggerEnter -= OnReliableTriggerEnter;
            reliableTrigger.TriggerExit -= OnReliableTriggerExit;
        }

        /// <summary>
        /// Subclasses can override this to change which colliders count.
        /// </summary>
        protected virtual bool IsValidTrigger(Collider other)
        {
            return other.IsTaggedAsAny(triggerTags);
        }

        private void OnReliableTriggerEnter(Collider other)
        {
            // Enter and exit events are ignored while inactive, so colliders that come or go
            // during that time are not tracked.
            if (!isActiveAndEnabled)
            {
                return;
            }
            
            if (!IsValidTrigger(other))
            {
                return;
            }

            currentColliders.Add(other);
            Emitting = true;

            ValidColliderEnter?.Invoke(other);
        }

        private void OnReliableTriggerExit(Collider other)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            
            var containsCollider = currentColliders.Remove(other);
            // Any exit re-checks the count, including exits of untracked colliders. Emitting turns
            // off only when no tracked entries remain.
            if (currentColliders.Count <= 0)
            {
                Emitting = false;
            }

            // Only colliders that were tracked raise the exit event.
            if (containsCollider)
            {
                ValidColliderExit?.Invoke(other);
            }
        }
    }
}
