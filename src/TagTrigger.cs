/*
 * Raises Triggered whenever a collider carrying the configured tag enters this trigger. Each entry
 * fires again.
 */
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class TagTrigger : MonoBehaviour
    {
        public event Action Triggered;

        [SerializeField] ScriptableTag triggerTag;


        void OnTriggerEnter(Collider other)
        {
            if (!other.IsTaggedAs(triggerTag))
            {
                return;
            }

            Triggered?.Invoke();
        }
    }
}
