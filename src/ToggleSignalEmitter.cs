/*
 * Flips its emitted signal on each Toggle call.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class ToggleSignalEmitter : SignalEmitter
    {
        public void Toggle()
        {
            Emitting = !Emitting;
        }
    }
}
