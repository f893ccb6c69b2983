/*
 * Coroutine wait that ends the next time the given tag trigger raises its Triggered event.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class WaitForTagTrigger : WaitForEvent
    {
        public WaitForTagTrigger(TagTrigger trigger)
            : base(x => { trigger.Triggered += x; },
                   x => { trigger.Triggered -= x; }) { }
    }
}
