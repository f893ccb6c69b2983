/*
 * Animates a cable's emission progress from 0 to 1 on a per-renderer material copy, as a signal
 * response tween with a configurable duration.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Serialization;

namespace Prinetix.Swaperoo
{
    public class Cable : SignalResponseAnimation
    {
        [SerializeField] private float animationDuration = 1f;
        
        private static readonly int EmissionProgress = Shader.PropertyToID("_EmissionProgress");
        private MeshRenderer meshRenderer;
        private Material material;

        public override float Duration => animationDuration;

        private void Start()
        {
            meshRenderer = GetComponent<MeshRenderer>();
            // Copying the shared material keeps the emission change from reaching other renderers
            // that share it; OnDestroy destroys the copy.
            material = new Material(meshRenderer.sharedMaterial);
            meshRenderer.material = material;
            
            material.SetFloat(EmissionProgress, 0f);
        }

        private void OnDestroy()
        {
            Destroy(material);
        }

        public override Tween BuildTween()
        {
            // From(0f) starts at 0 each time a tween is built.
            return material.DOFloat(1f, EmissionProgress, animationDuration).From(0f);
        }

        public override void ResetAnimation()
        {
            material.SetFloat(EmissionProgress, 0f);
        }
    }
}
