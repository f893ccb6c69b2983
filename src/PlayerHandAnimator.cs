/*
 * Drives the first-person hand animator from gameplay events. Initialize stores the picker, swap
 * mediator and swap input, then subscribes to their events and to several static ones; each
 * handler sets a trigger, the holding flag or a random float. OnDestroy removes those same
 * handlers, so Initialize has to have run before the object is destroyed. Parameter names are
 * turned into hashes whenever the component is enabled.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PlayerHandAnimator : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private string randomFloatName = "Random";
        [SerializeField] private string holdingFlagName = "Holding";
        [SerializeField] private string deathTriggerName = "Death";
        [SerializeField] private string selectTriggerName = "Select";
        [SerializeField] private string swapTriggerName = "Swap";
        [SerializeField] private string loseSelectionTriggerName = "LoseSelection";
        [SerializeField] private string swapPowerCollectName = "CollectSwapPower";

        private PortableObjectPicker portableObjectPicker;
        private SwapMediator swapMediator;
        private SwapInput swapInput;

        private int randomFloatHash;
        private int holdingFlagHash;
        private int deathTriggerHash;
        private int selectTriggerHash;
        private int swapTriggerHash;
        private int loseSelectionTriggerHash;
        private int swapPowerCollectHash;

        private void OnEnable()
        {
            // Hashing here means a name edited while enabled only takes effect after the component
            // is enabled again; every animator call then uses the integer id.
            randomFloatHash = Animator.StringToHash(randomFloatName);
            holdingFlagHash = Animator.StringToHash(holdingFlagName);
            deathTriggerHash = Animator.StringToHash(deathTriggerName);
            selectTriggerHash = Animator.StringToHash(selectTriggerName);
            swapTriggerHash = Animator.StringToHash(swapTriggerName);
            loseSelectionTriggerHash = Animator.StringToHash(loseSelectionTriggerName);
            swapPowerCollectHash = Animator.StringToHash(swapPowerCollectName);
        }

        private void OnDestroy()
        {
            portableObjectPicker.ObjectPickedUp -= OnObjectPickedUp;
            portableObjectPicker.ObjectDropped -= OnObjectDropped;
            SignalButton.Interacted -= OnInteracted;
            swapMediator.ValidSwapRequested -= OnValidSwapRequested;
            swapInput.ObjectSwapInputReceived -= OnObjectSwapInputReceived;
            SwapPowerCollectionAnimation.SwapPowerCollected -= OnSwapPowerCollected;
            UnmarkBarrier.DeselectedSwapable -= OnLoseSelection;
            // The static events hold this object's handlers until they are removed here.
            PlayerStatus.PlayerDeath -= OnDeath;
        }

        public void Initialize(PortableObjectPicker portableObjectPicker, SwapMediator swapMediator, SwapInput swapInput, bool mirror)
        {
            this.portableObjectPicker = portableObjectPicker;
            this.swapMediator = swapMediator;
            this.swapInput = swapInput;

            portableObjectPicker.ObjectPickedUp += OnObjectPickedUp;
            portableObjectPicker.ObjectDropped += OnObjectDropped;
            SignalButton.Interacted += OnInteracted;
            swapMediator.ValidSwapRequested += OnValidSwapRequested;
            swapInput.ObjectSwapInputReceived += OnObjectSwapInputReceived;
            SwapPowerCollectionAnimation.SwapPowerCollected += OnSwapPowerCollected;
            UnmarkBarrier.DeselectedSwapable += OnLoseSelection;
            PlayerStatus.PlayerDeath += OnDeath;

            // Mirroring flips the hand on the local x axis with a scale of -1; the other axes stay
            // at 1.
            transform.localScale = new Vector3(mirror ? -1 : 1, 1, 1);
        }

        /// <summary>
        /// Swap input and button interaction both fire the Select trigger, so they share one
        /// animation.
        /// </summary>
        private void OnObjectSwapInputReceived(ObjectSwapInputArgs args) => animator.SetTrigger(selectTriggerHash);

        /// <summary>
        /// Holding is a bool, not a trigger, so it stays set from pickup until drop.
        /// </summary>
        private void OnObjectPickedUp() => animator.SetBool(holdingFlagHash, true);
        private void OnObjectDropped() => animator.SetBool(holdingFlagHash, false);

        private void OnDeath(PlayerStatus.DeathCause _) => animator.SetTrigger(deathTriggerHash);
        private void OnInteracted() => animator.SetTrigger(selectTriggerHash); 
        private void OnLoseSelection() => animator.SetTrigger(loseSelectionTriggerHash);
        private void OnSwapPowerCollected() => animator.SetTrigger(swapPowerCollectHash);


        private void OnValidSwapRequested()
        {
            // The random value, between 0 and 1, is set before the trigger so the transition it
            // starts reads a fresh value.
            animator.SetFloat(randomFloatHash, Random.value);
            animator.SetTrigger(swapTriggerHash);
        }
    }
}
