/*
 * Turns the emitted signal on for a fixed time each time it is triggered, then turns it off again
 * from Update.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PulseSignalEmitter : SignalEmitter
    {
        [SerializeField] private float pulseLength;

        private float pulseTimer;

        private void Update()
        {
            if (!Emitting)
            {
                return;
            }

            // The timer counts down only while emitting. With a pulse length of zero, the signal
            // drops on the first Update after the trigger.
            pulseTimer -= Time.deltaTime;

            if (pulseTimer <= 0)
            {
                Emitting = false;
            }
        }

        public void Trigger()
        {
            Emitting = true;
            // Retriggering during a pulse restarts the full length. No new change event is raised,
            // because Emitting is already true.
            pulseTimer = pulseLength;
        }
    }
}
