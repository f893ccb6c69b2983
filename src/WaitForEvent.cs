/*
 * Coroutine wait that subscribes to an event when created and ends the first time the event fires,
 * unsubscribing itself then.
 */
using System;

namespace Prinetix.Swaperoo
{
    public abstract class WaitForEvent : SuspendedYield
    {
        private readonly Action<Action> remove;

        protected WaitForEvent(Action<Action> add, Action<Action> remove)
        {
            add(OnEvent);
            this.remove = remove;
        }

        protected virtual void OnEvent()
        {
            suspend = false;
            // Delegate equality lets this method group match the handler added in the constructor.
            remove(OnEvent);
        }
    }
}
