/*
 * Coroutine wait that holds while the suspend flag is true; subclasses clear the flag to resume.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public abstract class SuspendedYield : CustomYieldInstruction
    {
        public sealed override bool keepWaiting => suspend;

        protected bool suspend = true;
    }
}
