/*
 * Combines the states of a list of emitters into one boolean using the chosen condition, and
 * forwards that boolean to a response component. It subscribes to the emitters while enabled,
 * recomputes from all of them on each change, and forwards only when the combined result differs
 * from the cached one.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using TNRD;

namespace Prinetix.Swaperoo
{
    public class SignalReceiver : MonoBehaviour
    {
        /// <summary>
        /// Null entries are allowed; they are skipped when subscribing and when evaluating.
        /// </summary>
        [SerializeField] private List<SignalEmitter> signalEmitters;
        [SerializeField] private ActivationCondition activationCondition;
        [SerializeField] private SerializableInterface<ISignalResponse> response;

        /// <summary>
        /// This starts false, so a first evaluation that yields false does not reach the response.
        /// </summary>
        private bool signalResponseActive;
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

        private void OnEnable()
        {
            foreach (SignalEmitter emitter in signalEmitters)
            {
                if (emitter != null)
                {
                    emitter.SignalChanged += OnSignalChanged;
                }
            }
        }

        private void OnDisable()
        {
            foreach (SignalEmitter emitter in signalEmitters)
            {
                if (emitter != null)
                {
                    emitter.SignalChanged -= OnSignalChanged;
                }
            }
        }

        /// <summary>
        /// Overrides signal and forces the response to be either active or inactive.
        /// </summary>
        public void OverrideSignal(bool signal)
        {
            // This bypasses the cached state. If the cache is false and the override is true, a
            // later evaluation that yields false sees no change, so the response stays on.
            OnSignalResponseChanged(signal);
        }

        private void OnSignalResponseChanged(bool signal)
        {
            // The response must be assigned, or this call fails on every change.
            response.Value.OnSignalResponseChanged(signal);
        }

        #region CALCULATE RESULT

        /// <summary>
        /// The whole list is reread here, so the result does not depend on which emitter changed.
        /// </summary>
        private void OnSignalChanged(bool emitting)
        {
            switch (activationCondition)
            {
                // None is true only when no emitter is emitting, which is a logical NOR.
                case ActivationCondition.None:
                    SignalResponseActive = ShouldSignalResponseBeActive(emittingCondition: true, responseCondition: false);
                    break;
                // Any is true as soon as one emitter is emitting, which is a logical OR.
                case ActivationCondition.Any:
                    SignalResponseActive = ShouldSignalResponseBeActive(emittingCondition: true, responseCondition: true);
                    break;
                // All is false as soon as one emitter is not emitting, which is a logical AND.
                case ActivationCondition.All:
                    SignalResponseActive = ShouldSignalResponseBeActive(emittingCondition: false, responseCondition: false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns responseCondition at the first emitter whose state equals emittingCondition, and
        /// the opposite when none match. For example, with All and states (true, false), the second
        /// emitter matches false, so the result is false.
        /// </summary>
        private bool ShouldSignalResponseBeActive(bool emittingCondition, bool responseCondition)
        {
            foreach (var signalEmitter in signalEmitters)
            {
                // Null entries in the list are skipped here as when subscribing.
                if (signalEmitter != null && signalEmitter.Emitting == emittingCondition)
                {
                    return responseCondition;
                }
            }

            return !responseCondition;
        }

        #endregion

        enum ActivationCondition
        {
            None,
            Any,
            All
        }
    }
}
