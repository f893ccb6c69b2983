using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Triggers won't recommunicate an exit even if the object is deactivated after collection. This class fixes that.
    /// </summary>
    public class ReliableTrigger : MonoBehaviour
    {
        /// <summary>
        /// Tracks colliders currently inside, so exits can be raised for ones that vanish without a
        /// physics exit.
        /// </summary>
        private readonly HashSet<Collider> enteredColliders = new();
        
        public event Action<Collider> TriggerEnter;
        public event Action<Collider> TriggerExit;

        private void OnTriggerEnter(Collider other)
        {
            enteredColliders.Add(other);
            
            TriggerEnter?.Invoke(other);
        }
        
        private void OnTriggerExit(Collider other)
        {
            enteredColliders.Remove(other);
            
            TriggerExit?.Invoke(other);
        }

        /// <summary>
        /// Each frame, destroyed or disabled colliders and inactive objects get a synthetic exit,
        /// because physics sends none for them.
        /// </summary>
        private void Update()
        {
            var toRemove = ListPool<Collider>.Get();
            
            foreach (var enteredCollider in enteredColliders)
            {
                //If the object got destroyed, it never communicated an exit, so it gets one here.
                if (enteredCollider == null)
                {
                    toRemove.Add(enteredCollider);
                    continue;
                }
                
                if (!enteredCollider.enabled || !enteredCollider.gameObject.activeInHierarchy)
                {
                    toRemove.Add(enteredCollider);
                }
            }
            
            // Exits are raised after the loop since OnTriggerExit removes from the set being
            // iterated.
            foreach (var collider in toRemove)
            {
                OnTriggerExit(collider);
            }
            
            ListPool<Collider>.Release(toRemove);
        }

        /// <summary>
        /// On disable every tracked collider still alive gets an exit, and the set is emptied first
        /// so handlers see it empty.
        /// </summary>
        private void OnDisable()
        {
            var toRemove = ListPool<Collider>.Get();
            
            toRemove.AddRange(enteredColliders);
            enteredColliders.Clear();

            foreach (var collider in toRemove)
            {
                if(collider != null)
                    OnTriggerExit(collider);
            }
            
            ListPool<Collider>.Release(toRemove);
        }
    }
}
