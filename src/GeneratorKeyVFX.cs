/*
 * Drives the visuals of a key that can power a signal generator: a glowing energy material and a
 * connector visual effect that links the key to the generator. SignalGeneratorVFX calls
 * StartEffect with the generator's target transform when the key enters and StopEffect when it
 * leaves; these switch the connector object and the material's energy value. While the key's
 * Swapable reports swapping, the connector's "Alpha" fades to 0 over 0.1 s, and it fades back to 1
 * once swapping ends. Start must run before StartEffect, because Start creates the material copy
 * and fetches the VisualEffect.
 */
using UnityEngine;
using UnityEngine.VFX;
using UnityEngine.VFX.Utility;
using DG.Tweening;

namespace Prinetix.Swaperoo
{
    public class GeneratorKeyVFX : MonoBehaviour
    {
        private static readonly int EnergyProgressID = Shader.PropertyToID("_EnergyProgress");
        private static readonly int IsKeyID = Shader.PropertyToID("_IsKey");

        public GameObject Connector;

        private VisualEffect connectorEffect;

        [SerializeField] private Swapable swapable;
        [SerializeField] private MeshRenderer energySourceRenderer;


        private Material material;
        private Tween tween;
        private VFXCustomPositionBinder from;
        private VFXCustomPositionBinder to;

        private void Start()
        {
            // Reading .material gives this renderer its own material instance, so the energy
            // values set here change only this key.
            material = energySourceRenderer.material;
            material.SetFloat(IsKeyID, 1);
            connectorEffect = Connector.GetComponent<VisualEffect>();
            // The handler is removed again in OnDestroy, guarded there in case the Swapable is
            // already destroyed.
            swapable.SwappingChanged += OnSwappableChangedState;
        }
        private void OnDestroy()
        {
            if(swapable)
                swapable.SwappingChanged -= OnSwappableChangedState;
            // The clone made in Start is this key's own and goes with it.
            Destroy(material);
        }

        public void StartEffect(Transform signalGenerator)
        {
            Connector.SetActive(true);
            SetUpConnector(signalGenerator);
            material.SetFloat(EnergyProgressID, 1);
        }
        public void StopEffect()
        {
            Connector.SetActive(false);
            material.SetFloat(EnergyProgressID, 0);
        }

        private void OnSwappableChangedState()
        {
            if (swapable.Swapping)
            {
                HideEffect();
            }
            else
            {
                ShowEffect();
            }
        }

        private void HideEffect()
        {
            tween.Stop();
            // The running tween is stopped before a new one starts, so a quick hide and show never
            // animate Alpha at the same time.
            tween = DOTween.To(GetAlpha, SetAlpha, 0f, 0.1f);
            Debug.Log(swapable?.ToString() + ": HideEffect");
            
        }

        private void ShowEffect()
        {
            tween.Stop();
            // From(0, true, false) sets Alpha to 0 at once, even during the 0.1 s delay, and then
            // fades it to 1 over 0.1 s.
            tween = DOTween.To(GetAlpha, SetAlpha, 1, 0.1f)
            .SetDelay(0.1f).From(0, true, false);
            Debug.Log(swapable?.ToString() + ": Show Effect");
        }

        private void SetAlpha(float alpha)
        {
            connectorEffect.SetFloat("Alpha", alpha);
        }

        private float GetAlpha()
        {
            return connectorEffect.GetFloat("Alpha");
        }

        /// <summary>
        /// The first call adds two binders to the VFXPropertyBinder and later calls reuse them;
        /// "From" follows this key, "To" follows the generator.
        /// </summary>
        private void SetUpConnector(Transform signalGenerator)
        {
            // A null `to` marks the first call, and both binders are created together. Later calls
            // only retarget them, so a key moved between generators reuses the same pair.
            if (!to)
            {
                from = Connector.GetComponent<VFXPropertyBinder>().AddPropertyBinder<VFXCustomPositionBinder>();
                to = Connector.GetComponent<VFXPropertyBinder>().AddPropertyBinder<VFXCustomPositionBinder>();
            }
            from.Property = "From";
            from.Target = transform;
            to.Property = "To";
            to.Target = signalGenerator;
        }
    }
}
