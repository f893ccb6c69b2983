/*
 * Plays a voice line after a delay when a deselection is reported, either by the referenced
 * barrier or by the static event shared by all UnmarkBarrier instances. It normally plays once per
 * save file through a saved flag. With playAlways set, it also plays once per instance when that
 * flag is already true.
 */
using AK.Wwise;
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class UnmarkBarrierVoiceOverOneShot : MonoBehaviour
    {
        [SerializeField] UnmarkBarrier unmarkBarrier;
        [SerializeField] Event voiceOverEvent;
        [SerializeField] float delay;
        [SerializeField] bool playAlways;

        private bool played;


        void OnEnable()
        {
            unmarkBarrier.Deselected += OnDeselected;
            UnmarkBarrier.DeselectedSwapable += OnDeselected;
        }

        void OnDisable()
        {
            unmarkBarrier.Deselected -= OnDeselected;
            UnmarkBarrier.DeselectedSwapable -= OnDeselected;
        }

        void OnDeselected()
        {
            // Both sources share one handler. If one deselection raises both events in turn, the
            // first call sets both flags and the second plays nothing.
            if ((playAlways && !played) || !SaveFile.Current.UnmarkBarrierVoiceOverPlayed)
            {
                played = true;
                SaveFile.Current.UnmarkBarrierVoiceOverPlayed = true;
                // Saved at once, so the line stays played even if the game ends during the delay.
                SaveFile.Current.Save();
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
