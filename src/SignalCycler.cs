/*
 * Flips its emitted signal every period, either all the time or only while its own input signal is
 * on.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SignalCycler : SignalEmitter, ISignalResponse
    {
        /// <summary>
        /// When this is false, cycling runs only while the received signal is on. When the input
        /// turns off, the timer pauses with its remaining time and the output holds its last value.
        /// </summary>
        [SerializeField] private bool alwaysActive = true;
        [SerializeField] private bool startValue;
        [SerializeField, Min(0.1f)] private float period = 1;

        private float timer;
        private bool active;

        private void Start()
        {
            // The first flip comes one full period after start.
            timer = period;
            Emitting = startValue;
        }

        private void Update()
        {
            if (!alwaysActive && !active)
            {
                return;
            }

            timer -= Time.deltaTime;

            if (timer <= 0)
            {
                timer = period;
                // With a period of 1, the output flips each second, so a full on/off cycle takes 2
                // s.
                Emitting = !Emitting;
            }
        }

        public void OnSignalResponseChanged(bool signal)
        {
            active = signal;
        }
    }
}
