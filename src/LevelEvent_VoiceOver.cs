/*
 * Level-sequence step that plays a voice-over event between two configurable pauses. Execute first
 * runs the base step, then waits delayBefore seconds, plays through VoiceOverPlayer, optionally
 * waits for the clip to end, then waits delayAfter. Skipping the sequence calls
 * VoiceOverPlayer.Stop.
 */
using System.Collections;
using AK.Wwise;
using Event = AK.Wwise.Event;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelEvent_VoiceOver : LevelEvent
    {
        [SerializeField] private Event voiceOverEvent;
        [Tooltip("Wait until the voice over is finished to continue event sequence execution.")]
        [SerializeField] private bool waitForVoiceOver;
        [Min(0f)] [SerializeField] [Tooltip("In seconds")] private float delayBefore;
        [Tooltip("In seconds")] [SerializeField] [Min(0f)] private float delayAfter;

        public override void OnSequenceSkip()
        {
            VoiceOverPlayer.Stop();
        }

        protected override IEnumerator Execute()
        {
            yield return base.Execute();

            // An unset or invalid event also skips both delays, so the step ends right after the
            // base step.
            if (voiceOverEvent is not null && voiceOverEvent.IsValid())
            {
                yield return new WaitForSeconds(delayBefore);
                VoiceOverPlayer.Play(voiceOverEvent);

                if (waitForVoiceOver)
                {
                    yield return new WaitForVoiceOver();
                }

                yield return new WaitForSeconds(delayAfter);
            }
        }
    }
}
