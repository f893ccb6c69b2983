/*
 * Base component that tweens the alpha of a mesh's emission colour, leaving its RGB unchanged,
 * between 1 for the picked-up look and a configurable value for the dropped look. Subclasses
 * decide when to call the two protected animate methods. Each call reads the current emission
 * colour, so a new tween starts from wherever the previous one left the colour.
 */
using DG.Tweening;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class EmissionAnimation : MonoBehaviour
    {
        private static readonly int EmissionColorID = Shader.PropertyToID("_EmissionColor");

        [SerializeField] private MeshRenderer meshRenderer;

        [SerializeField] private float emissionAlphaOnDropped = 0.4f;
        [SerializeField] private float duration = 0.1f;
        
        /// <summary>
        /// Taken from Renderer.material, which gives this renderer its own material instance, so
        /// the tween affects only this object.
        /// </summary>
        private Material material;

        private Tween tween;

        protected virtual void Start()
        {
            material = meshRenderer.material;
        }

        protected void AnimateToPickedUp()
        {
            tween.Stop();

            Color color = material.GetColor(EmissionColorID);
            color.a = 1;

            tween = material.DOVector(color, EmissionColorID, duration);
        }

        protected void AnimateToDropped()
        {
            tween.Stop();

            Color color = material.GetColor(EmissionColorID);
            // With the default 0.4, a dropped object keeps its emission colour at 40% alpha.
            color.a = emissionAlphaOnDropped;

            tween = material.DOVector(color, EmissionColorID, duration);
        }

        protected virtual void OnDestroy()
        {
            tween.Stop();
        }

        private void Reset()
        {
            meshRenderer = GetComponent<MeshRenderer>();
        }
    }
}
