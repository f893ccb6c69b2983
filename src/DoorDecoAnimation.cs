/*
 * Animates a door decoration's emission, dissolve and scale as a signal turns on and off. Start
 * caches the renderer's material copy and its starting emission colour, so signals must not arrive
 * before Start runs. Each signal kills the running sequence and builds a new one, which tweens
 * from the values the killed one left behind.
 */
using DG.Tweening;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class DoorDecoAnimation : MonoBehaviour, ISignalResponse
    {
        private static readonly int EmissionColorID = Shader.PropertyToID("_EmissionColor");
        private static readonly int DissolveProgressID = Shader.PropertyToID("_DissolveProgress");
        
        [SerializeField] private MeshRenderer meshRenderer;
        [SerializeField] private float emissionOpenDuration = .1f;
        [SerializeField] private float dissolveOpenDuration = .3f;
        [SerializeField] private float emissionCloseDuration = .1f;
        [SerializeField] private float dissolveCloseDuration = .3f;
        
        private Material material;
        private Sequence sequence;
        private Vector4 defaultEmissionColor;

        private void Start()
        {
            material = meshRenderer.material;
            defaultEmissionColor = material.GetVector(EmissionColorID);
        }

        public void OnSignalResponseChanged(bool signal)
        {
            if (signal)
            {
                AnimateDoorOpen();
            }
            else
            {
                AnimateDoorClose();
            }
        }

        private void AnimateDoorOpen()
        {
            sequence.Stop();
            sequence = DOTween.Sequence();

            var newEmissionColor = defaultEmissionColor;
            // Only the fourth component is raised to 1; the other three keep the default emission
            // colour.
            newEmissionColor.w = 1f;
            
            var emissionColorTweener = material.DOVector(newEmissionColor, EmissionColorID, emissionOpenDuration);
            var dissolveTweener = material.DOFloat(1f, DissolveProgressID, dissolveOpenDuration);
            var deformTweener = meshRenderer.transform.DOScale(Vector3.one * 1.4f, dissolveOpenDuration).SetEase(Ease.OutCubic);

            // Opening plays the emission tween first, then dissolve and scale together; with the
            // default durations that is 0.1 s then 0.3 s, 0.4 s in all.
            sequence.Append(emissionColorTweener);
            sequence.Append(dissolveTweener);
            sequence.Join(deformTweener);
        }

        private void AnimateDoorClose()
        {
            sequence.Stop();
            sequence = DOTween.Sequence();

            var emissionColorTweener = material.DOVector(defaultEmissionColor, EmissionColorID, emissionCloseDuration);
            var dissolveTweener = material.DOFloat(0f, DissolveProgressID, dissolveCloseDuration);
            var deformTweener = meshRenderer.transform.DOScale(Vector3.one, dissolveCloseDuration).SetEase(Ease.OutCubic);

            // Closing reverses the order: dissolve and a scale back to exactly (1,1,1) run
            // together, then the emission returns to its cached value.
            sequence.Append(dissolveTweener);
            sequence.Join(deformTweener);
            sequence.Append(emissionColorTweener);
        }

        private void OnDestroy()
        {
            sequence.Stop();
        }
    }
}
