using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Sends a signal object which is either true or false to a list of signal receiver in a random order with an delay in between the signal objects.
    /// </summary>
    public class LevelEvent_RandomlyEmitSignalWithInterval : LevelEvent
    {
        [SerializeField] private bool signal;
        [SerializeField] private float interval;
        [SerializeField] private List<SignalReceiver> receivers;

        protected override IEnumerator Execute()
        {
            yield return base.Execute();
            yield return EmitSignals();
        }

        private IEnumerator EmitSignals()
        {
            // Every receiver gets the signal once, in random order.
            var shuffleBag = new ShuffleBag(receivers.Count);
            var waitForInterval = new WaitForSeconds(interval);

            while (shuffleBag.HasItems)
            {
                int receiverIndex = shuffleBag.Next();
                receivers[receiverIndex].OverrideSignal(signal);
                // The interval also follows the last signal, so Execute ends one interval after
                // it.
                yield return waitForInterval;
            }
        }
    }
}
