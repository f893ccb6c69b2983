/*
 * Coroutine wait measured in wall-clock time from a given start moment rather than from when the
 * waiting begins.
 */
using System;
using System.Collections;

namespace Prinetix.Swaperoo
{
    public class WaitForSecondsFrom : IEnumerator
    {
        public WaitForSecondsFrom(DateTime startTime, double seconds)
        {
            this.startTime = startTime;
            delayInSeconds = seconds;
        }

        public object Current => null;

        private DateTime startTime;
        private double delayInSeconds;

        public bool MoveNext()
        {
            TimeSpan elapsed = DateTime.Now.Subtract(startTime);
            // For example, a start 1 s ago with a 3 s delay keeps waiting about 2 s, and a start
            // already past the delay ends at once.
            return elapsed.TotalSeconds < delayInSeconds;
        }

        public virtual void Reset()
        {
        }
    }
}
