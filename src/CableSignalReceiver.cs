/*
 * Forwards an emitter's signal to a serialized response, calling the response only when the
 * derived active state changes.
 */
using UnityEngine;
using TNRD;

namespace Prinetix.Swaperoo
{
    public class CableSignalReceiver : MonoBehaviour
    {
        [SerializeField] private SignalEmitter signalEmitter;
        [SerializeField] private SerializableInterface<ISignalResponse> response;
        private bool signalResponseActive;
        
        /// <summary>
        /// The setter calls the response only on a real change; since the field starts false, an
        /// initial non-emitting signal produces no call.
        /// </summary>
        private bool SignalResponseActive
        {
            set
            {
                if (signalResponseActive != value)
                {
                    signalResponseActive = value;
                    OnSignalResponseChanged(value);
                }
            }
        }

        private void Awake()
        {
            if (!signalEmitter)
            {
                Debug.LogError("[CableSignalReceiver] Signal Emitter is not set.");
                return;
            }
            
            signalEmitter.SignalChanged += OnSignalChanged;
        }

        private void OnDestroy()
        {
            if (signalEmitter)
            {
                signalEmitter.SignalChanged -= OnSignalChanged;
            }
        }
        
        private void OnSignalResponseChanged(bool signal)
        {
            response.Value.OnSignalResponseChanged(signal);
        }

        private void OnSignalChanged(bool emitting)
        {
            // The event argument is ignored and the emitter's Emitting property is read instead.
            SignalResponseActive = ShouldSignalResponseBeActive(false, false);
        }

        private bool ShouldSignalResponseBeActive(bool emittingCondition, bool responseCondition)
        {
            // Returns responseCondition when Emitting equals emittingCondition, else its negation;
            // with both false, as called, the result equals Emitting.
            return signalEmitter.Emitting == emittingCondition ? responseCondition : !responseCondition;
        }
    }
}
