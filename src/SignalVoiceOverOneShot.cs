/*
 * Plays a voice line after a delay the first time the referenced emitter's signal turns true.
 * Changes to false are ignored, and the line plays only once per instance.
 */
using AK.Wwise;
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SignalVoiceOverOneShot : MonoBehaviour
    {
        [SerializeField] SignalEmitter emitter;
        [SerializeField] Event voiceOverEvent;
        [SerializeField] float delay;

        private bool played;


        void OnEnable()
        {
            emitter.SignalChanged += OnSignalChanged;
        }

        void OnDisable()
        {
            emitter.SignalChanged -= OnSignalChanged;
        }

        void OnSignalChanged(bool signal)
        {
            // The operator is the non-short-circuit &, but both operands are plain bools, so the
            // result matches &&.
            if (!played & signal)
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
