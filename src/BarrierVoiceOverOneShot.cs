/*
 * Plays a voice line after a set delay the first time the referenced barrier raises its
 * hit-feedback event. The played flag lives only on this instance and is not saved, so a newly
 * created object can play the line again.
 */
using AK.Wwise;
using System.Collections;
using UnityEngine;
using Event = AK.Wwise.Event;

namespace Prinetix.Swaperoo
{
    public class BarrierVoiceOverOneShot : MonoBehaviour
    {
        [SerializeField] Event voiceOverEvent;
        [SerializeField] BarrierHitFeedback barrier;
        [SerializeField] float delay;

        private bool played;


        void OnEnable()
        {
            barrier.DisplayBarrierHitFeedback += OnDisplayBarrierHitFeedback;
        }

        void OnDisable()
        {
            barrier.DisplayBarrierHitFeedback -= OnDisplayBarrierHitFeedback;
        }

        void OnDisplayBarrierHitFeedback()
        {
            // Later hits, including those during the delay, start no second coroutine.
            if (!played)
            {
                played = true;
                StartCoroutine(PlayVoiceOver());
            }
        }

        IEnumerator PlayVoiceOver()
        {
            yield return new WaitForSeconds(delay);
            VoiceOverPlayer.Play(voiceOverEvent);
        }
    }
}
