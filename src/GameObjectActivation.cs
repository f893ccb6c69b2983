/*
 * Turns on a list of objects and starts a voice-over when the signal first turns on. Off signals
 * never deactivate anything.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class GameObjectActivation : MonoBehaviour, ISignalResponse
    {
        [SerializeField] private List<GameObject> toActivate = new();
         [SerializeField] private AK.Wwise.Event voiceOverEvent;

         /// <summary>
         /// This is set only when a valid voice-over is posted. After that, every later signal
         /// returns early, including on signals.
         /// </summary>
         private bool played;

        public void OnSignalResponseChanged(bool signal)
        {
            if (played)
            {
                return;
            }

            if (signal)
            {
                if (!played && voiceOverEvent.IsValid())
                {
                    played = true;
                    VoiceOverPlayer.Play(voiceOverEvent);
                }

                // If the voice-over event is invalid, played stays false, so each on signal runs
                // this loop again.
                foreach (GameObject g in toActivate)
                {
                    g.SetActive(true);
                }
            }
        }
    }
}
