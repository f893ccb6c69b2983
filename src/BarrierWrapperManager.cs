/*
 * Keeps one BarrierWrapper for each swapable inside this barrier's trigger, driven by a
 * ReliableTrigger's enter and exit events. An entering swapable gets a wrapper instantiated as its
 * child and initialized with this barrier's transform. An exit looks the wrapper up by swapable,
 * removes it from the list and destroys it. Disabling unsubscribes and destroys every tracked
 * wrapper, and enabling starts again with an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class BarrierWrapperManager : MonoBehaviour
    {
        [SerializeField] private GameObject wrappingPrefab;
        [SerializeField] private ReliableTrigger reliableTrigger;
        
        private List<BarrierWrapper> wrappers;

        
        private void OnEnable()
        {
            // The list is created before subscribing, so no trigger event can reach a handler
            // while it is null.
            wrappers = new List<BarrierWrapper>();
            
            reliableTrigger.TriggerEnter += TriggerEnter;
            reliableTrigger.TriggerExit += TriggerExit;
        }
        
        private void OnDisable()
        {
            reliableTrigger.TriggerEnter -= TriggerEnter;
            reliableTrigger.TriggerExit -= TriggerExit;

            foreach (var barrierWrapper in wrappers)
            {
                Destroy(barrierWrapper.gameObject);
            }
            
            wrappers = null;
        }
        
        private void TriggerEnter(Collider other)
        {
            var swapable = other.GetComponentInChildren<Swapable>();
            
            // Only the exact SwapablePlayer type is skipped; a subclass of it compares unequal
            // here and still gets a wrapper.
            if (swapable == null || swapable.GetType() == typeof(SwapablePlayer))
                return;

            var wrapper = Instantiate(wrappingPrefab, swapable.transform).GetComponent<BarrierWrapper>();
            
            Debug.Log($"{wrapper}Created");
            
            wrapper.Initialize(swapable, transform);
            wrappers.Add(wrapper);
        }
        
        private void TriggerExit(Collider other)
        {
            // A destroyed collider's exit finds no swapable.
            var swapable = other ? other.GetComponentInChildren<Swapable>() : null;
            
            if (swapable == null || swapable.GetType() == typeof(SwapablePlayer))
                return;

            var wrapper = wrappers.Find(x => x.Swapable == swapable);
            // A swapable that entered while this manager was disabled has no wrapper to remove.
            if (wrapper == null)
                return;
            
            Debug.Log($"{wrapper}Destroyed");
            
            wrappers.Remove(wrapper);
            
            Destroy(wrapper.gameObject);
        }
    }
}
