/*
 * Holds the boolean state that every signal source shares. It notifies subscribers only when that
 * state actually changes.
 */
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public abstract class SignalEmitter : MonoBehaviour
    {
        public event Action<bool> SignalChanged;

        private bool emitting;
        public bool Emitting
        {
            get => emitting;
            // Only subclasses can change the state. Setting the current value again raises no
            // event.
            protected set
            {
                if (emitting != value)
                {
                    emitting = value;
                    SignalChanged?.Invoke(emitting);
                }

            }
        }
    }
}
