/*
 * Shows a signal generator's state. When the emitter reports a valid collider entering, any
 * GeneratorKeyVFX on that collider draws its connector to connectorTarget, and on exit that key's
 * effect stops. When the emitter's signal changes, an active or inactive sound posts and the
 * energy source material's "_EnergyProgress" is set to 1 or 0. Subscriptions last from OnEnable to
 * OnDisable.
 */
using UnityEngine;
using UnityEngine.VFX;

namespace Prinetix.Swaperoo
{
    public class SignalGeneratorVFX : MonoBehaviour
    {
        private static readonly int EnergyProgressID = Shader.PropertyToID("_EnergyProgress");

        [SerializeField] private TriggerSignalEmitter emitter;
        [SerializeField] private Transform connectorTarget;
        [SerializeField] private MeshRenderer energySourceRenderer;

        [SerializeField] AK.Wwise.Event activeSoundEvent;
        [SerializeField] AK.Wwise.Event inactiveSoundEvent;

        private Material energySourceMaterial;

        private void OnEnable()
        {
            emitter.ValidColliderEnter += OnValidColliderEnter;
            emitter.ValidColliderExit += OnValidColliderExit;
            emitter.SignalChanged += OnEmitterSignalChanged;
            // After the first enable, .material returns the instance already made for this
            // renderer, so re-enabling does not make another copy.
            energySourceMaterial = energySourceRenderer.material;
        }
        private void OnDisable()
        {
            emitter.ValidColliderEnter -= OnValidColliderEnter;
            emitter.ValidColliderExit -= OnValidColliderExit;
            emitter.SignalChanged -= OnEmitterSignalChanged;
        }
        private void OnValidColliderEnter(Collider collider)
        {
            var colliderVFX = collider.GetComponent<GeneratorKeyVFX>();
            // Valid colliders without a GeneratorKeyVFX still count for the emitter but get no
            // connector.
            if (colliderVFX == null) 
                return;

            colliderVFX.StartEffect(connectorTarget);
        }
        private void OnValidColliderExit(Collider collider)
        {
            // A destroyed collider's exit finds no effect to stop.
            var colliderVFX = collider ? collider.GetComponent<GeneratorKeyVFX>() : null;
            if (colliderVFX == null)
                return;

            colliderVFX.StopEffect();
        }
        private void OnEmitterSignalChanged(bool emitting)
        {
            if (emitting)
            {
                activeSoundEvent.Post(gameObject);
            }
            else
            {
                inactiveSoundEvent.Post(gameObject);
            }

            // The material shows only the fully on or fully off state; no value in between is set
            // here.
            energySourceMaterial.SetFloat(EnergyProgressID, emitting ? 1: 0);
        }
    }
}
