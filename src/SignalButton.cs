/*
 * Makes a pulse emitter interactable by the player. Each interaction triggers the pulse and raises
 * a static event and a per-instance event.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SignalButton : PulseSignalEmitter, IPlayerInteractionHandler
    {
        /// <summary>
        /// This static delegate fires for every button, with no sender. InstanceInteracted carries
        /// the button that was pressed.
        /// </summary>
        public static System.Action Interacted;
        [SerializeField] private GameObject outlineVisual;

        public Vector3 Position => transform.position;
        
        public event System.Action<SignalButton> InstanceInteracted;

        /// <summary>
        /// The button accepts interaction even mid-pulse, and doing so restarts the pulse.
        /// </summary>
        public bool CanBeInteractedWith => true;

        public void OnInteract()
        {
            Trigger();
            Interacted?.Invoke();
            InstanceInteracted?.Invoke(this);
        }

        public void UpdateInteractableIndicator(bool indicatorIsVisible)
        {
            if (outlineVisual == null)
            {
                return;
            }

            // The outline is hidden while the pulse is emitting, even when the indicator should be
            // visible.
            outlineVisual.SetActive(!Emitting && indicatorIsVisible);
        }
    }
}
