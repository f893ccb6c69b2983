/*
 * Drives a bomb's animator, counter text, pump particles and count sound from the bomb's events.
 * OnEnable subscribes to DetonationStarted and, for a SwapCounterBomb, to CounterChanged;
 * OnDisable removes the same handlers. Each counter change rewrites the text, plays the particles,
 * fires Change and posts the sound. Detonation start fires Detonate and latches the Detonated
 * bool. SwapCounterBomb calls HideCounter and ShowCounter around a swap, and an optional indicator
 * fades in after a delay on each enable.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Splines;
using TMPro;

namespace Prinetix.Swaperoo
{
    public class BombAnimation : MonoBehaviour
    {
        [SerializeField]
        private Bomb bomb;
        [SerializeField]
        private TMP_Text counterText;
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private ParticleSystem bombPump;
        [SerializeField] 
        private AK.Wwise.Event countSoundEvent;
        [SerializeField]
        private float IndicatorShowDelay = 3f;
        [SerializeField]
        private bool HasIndicator = false;
        
        /// <summary>
        /// Parameter names are hashed once and shared by all instances, so animator calls skip
        /// string hashing.
        /// </summary>
        private static readonly int ChangeID = Animator.StringToHash("Change");
        private static readonly int DetonateID = Animator.StringToHash("Detonate");
        private static readonly int DetonatedID = Animator.StringToHash("Detonated");
        private static readonly int HideCounterID = Animator.StringToHash("HideCounter");
        private static readonly int DelayIndicatorID = Animator.StringToHash("DelayIndicator");
        private static readonly int FadeIndicatorID = Animator.StringToHash("FadeIndicator");

        private void Start()
        {
            // Later counter changes update the text in OnCounterChanged.
            UpdateCounterText();
        }

        private void OnEnable()
        {
            // The indicator starts in its delayed state, and the coroutine fires FadeIndicator
            // after IndicatorShowDelay seconds. Deactivating the object stops the coroutine, and
            // re-enabling starts the delay again.
            if (HasIndicator)
            {
                animator.SetBool(DelayIndicatorID, true);
                StartCoroutine(DelayIndicatorFadeIn());
            }

            bomb.DetonationStarted += OnDetonated;
            if (bomb is SwapCounterBomb swapCounterBomb)
            {
                swapCounterBomb.CounterChanged += OnCounterChanged;
            }
        }

        private void OnDisable()
        {
            bomb.DetonationStarted -= OnDetonated;
            if (bomb is SwapCounterBomb swapCounterBomb)
            {
                swapCounterBomb.CounterChanged -= OnCounterChanged;
            }
        }
        
        public void HideCounter()
        {
            animator.SetBool(HideCounterID, true);
        }

        public void ShowCounter()
        {
            animator.SetBool(HideCounterID, false);
        }

        private void OnCounterChanged(int newCounter)
        {
            UpdateCounterText();
            bombPump.Play();
            animator.SetTrigger(ChangeID);
            countSoundEvent.Post(gameObject);
        }

        private void OnDetonated()
        {
            animator.SetTrigger(DetonateID);
            // The bool stays set after the one-shot trigger, so the animator can remain in its
            // detonated state; nothing in this class resets it.
            animator.SetBool(DetonatedID, true);
        }

        private void UpdateCounterText()
        {
            // Only SwapCounterBomb counters are shown; without a text component or for other bomb
            // types, the text is left unchanged.
            if (counterText)
            {
                if (bomb is SwapCounterBomb swapCounterBomb)
                {
                    counterText.SetText(swapCounterBomb.Counter.ToString());
                }
            }
        }
        
        private IEnumerator DelayIndicatorFadeIn()
        {
            yield return new WaitForSeconds(IndicatorShowDelay);
            animator.SetTrigger(FadeIndicatorID);
        }
    }
}
