/*
 * Handles picking up the swap power. An idle loop sound plays while this component is enabled. A
 * true signal, or a direct call to CollectSwapPower, triggers the achievement and hides the
 * collect button. It asks the disabler to turn swap input on after delayTime, plays the Despawn
 * animation and starts the collect effect. That effect is bound to fly from this object to the
 * player's hand pivot. The static SwapPowerCollected event is raised last. A false signal does
 * nothing.
 */
using System;
using UnityEngine;
using UnityEngine.VFX;
using UnityEngine.VFX.Utility;

namespace Prinetix.Swaperoo
{
    public class SwapPowerCollectionAnimation : MonoBehaviour, ISignalResponse
    {
        /// <summary>
        /// Animator parameter hashed once so triggering avoids a string lookup.
        /// </summary>
        private static readonly int DespawnID = Animator.StringToHash("Despawn");
        
        [SerializeField] private GameObject collectButton;
        [SerializeField] private float delayTime = 10.0f;
        [SerializeField] private SwapInputDisabler swapInputDisabler;
        [SerializeField] private VisualEffect swapPowerCollectable;
        [SerializeField] private Animator collectableAnimator;
        [SerializeField] private VisualEffect swapPowerCollect;
        [SerializeField] private AK.Wwise.Event idleLoopStartSoundEvent;
        [SerializeField] private AK.Wwise.Event idleLoopStopSoundEvent;
        [SerializeField] private AchievementAsset achievement;

        /// <summary>
        /// Static, so listeners hear collections from every instance without holding a reference to
        /// one.
        /// </summary>
        public static event Action SwapPowerCollected;
        
        private void OnEnable()
        {
            idleLoopStartSoundEvent.Post(gameObject);
        }

        private void OnDisable()
        {
            idleLoopStopSoundEvent.Post(gameObject);
        }

        public void OnSignalResponseChanged(bool signal)
        {
            if (signal)
            {
                CollectSwapPower();
            }
        }

        public void CollectSwapPower()
        {
            achievement.Trigger();
            collectButton.SetActive(false);
            swapInputDisabler.EnableSwapInputDelayed(delayTime);
            collectableAnimator.SetTrigger(DespawnID);
            
            // The position binders are wired before the effect's object is activated, so the
            // effect has both positions from its first frame.
            SetUpConnector(swapPowerCollect.GetComponent<VFXPropertyBinder>());
            swapPowerCollect.gameObject.SetActive(true);
            SwapPowerCollected?.Invoke();
        }

        /// <summary>
        /// Adds two binders on every call: one feeds this object's position to VFXPosition and one
        /// feeds the player's receive pivot to PlayerPosition.
        /// </summary>
        private void SetUpConnector(VFXPropertyBinder binder)
        {
            var connectorBinder = binder.AddPropertyBinder<VFXCustomPositionBinder>();
            var playerBinder = binder.AddPropertyBinder<VFXCustomPositionBinder>();
            connectorBinder.Property = "VFXPosition";
            connectorBinder.Target = transform;
            playerBinder.Property = "PlayerPosition";
            playerBinder.Target = PlayerHandVFX.Instance.swapPowerReceivePivot;
        }
    }
}
