/*
 * Makes a pulse emitter player-interactable, but only while the component is active and enabled.
 * Each interaction triggers the pulse and a public callback, and hovering drives a visual effect
 * flag.
 */
using System;
using UnityEngine;
using UnityEngine.VFX;

namespace Prinetix.Swaperoo
{
    public class SwapPowerCollectButton : PulseSignalEmitter, IPlayerInteractionHandler
    {
        /// <summary>
        /// This is a plain public delegate field, so any code can replace or invoke it.
        /// </summary>
        public Action Triggered;
        
        [SerializeField] private VisualEffect visualEffect;
        
        public Vector3 Position => transform.position;
        public bool CanBeInteractedWith => isActiveAndEnabled;

        public void OnInteract()
        {
            // This repeats the CanBeInteractedWith check, so a call on a disabled button does
            // nothing.
            if (!CanBeInteractedWith)
            {
                return;
            }
            
            Trigger();
            Triggered?.Invoke();
        }

        public void UpdateInteractableIndicator(bool indicatorIsVisible)
        {
            // The visual effect graph must expose a boolean named "Hovering".
            visualEffect.SetBool("Hovering", indicatorIsVisible);
        }
    }
}
