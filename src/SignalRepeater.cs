/*
 * Re-emits its received signal after a delay. Depending on the mode, it delays both edges, only
 * the on edge or only the off edge, and passes the other edge through at once. Timer exposes the
 * delay countdown for display.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SignalRepeater : SignalEmitter, ISignalResponse
    {
        [SerializeField] private Mode mode;
        [SerializeField] private float delay;
        /// <summary>
        /// The countdown is shared by every pending delay, and each new delay resets it. It is
        /// clamped at zero.
        /// </summary>
        public float Timer { get; private set; }

        private void Update()
        {
            Timer -= Time.deltaTime;
            Timer = Mathf.Max(Timer, 0f);
        }

        public void OnSignalResponseChanged(bool signal)
        {
            switch (mode)
            {
                case Mode.DelayAll:
                    // No pending change is cancelled here, so overlapping delays all apply in
                    // order. With a delay of 2, on at 0 s and off at 1 s give on at 2 s and off at
                    // 3 s.
                    StartCoroutine(SignalDelayRoutine(signal));
                    break;
                case Mode.DelayActiveSignal:
                    if (signal)
                    {
                        StartCoroutine(SignalDelayRoutine(signal));
                    }
                    else
                    {
                        // An immediate off also cancels a pending delayed on.
                        StopAllCoroutines();
                        // Stopping the coroutines does not reset Timer, so it keeps counting down
                        // to zero.
                        Emitting = false;
                    }

                    break;
                case Mode.DelayInactiveSignal:
                    if (!signal)
                    {
                        StartCoroutine(SignalDelayRoutine(signal));
                    }
                    else
                    {
                        // An immediate on also cancels a pending delayed off.
                        StopAllCoroutines();
                        Emitting = true;
                    }

                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private IEnumerator SignalDelayRoutine(bool signal)
        {
            // The countdown is set before the wait, so the display starts at the full delay.
            Timer = delay;
            yield return new WaitForSeconds(delay);
            Emitting = signal;
        }

        private enum Mode
        {
            DelayAll,
            DelayActiveSignal,
            DelayInactiveSignal
        }
    }
}
