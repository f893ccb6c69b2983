/*
 * Coroutine wait that holds for as long as the voice over player reports that it is playing.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class WaitForVoiceOver : CustomYieldInstruction
    {
        public override bool keepWaiting
        {
            get
            {
                return VoiceOverPlayer.IsPlaying;
            }
        }
    }
}
