/*
 * Forwards a received signal to one of two inspector-wired Unity events, one for on and one for
 * off.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Prinetix.Swaperoo
{
    public class SignalResponseEvent : MonoBehaviour, ISignalResponse
    {
        [SerializeField] private UnityEvent OnSignalActive;
        [SerializeField] private UnityEvent OnSignalInactive;

        public void OnSignalResponseChanged(bool signal)
        {
            if (signal)
            {
                OnSignalActive.Invoke();
            }
            else
            {
                OnSignalInactive.Invoke();
            }
        }
    }
}
