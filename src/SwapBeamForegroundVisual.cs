/*
 * Foreground beam layer: it samples the spline with jitter of up to maxRandomPointOffset per axis
 * and sets the UV length. It places a particle at each line point with start delays that sweep
 * along the line, then animates _Progress. A Deselect response reverses both sweeps.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Splines;

namespace Prinetix.Swaperoo
{
    public class SwapBeamForegroundVisual : SwapBeamVisual
    {
        [SerializeField] private float maxRandomPointOffset = 0.1f;
        [SerializeField] private ParticleSystem beamParticle;
        
        public override void Play(Spline spline, float duration, ObjectSelectionResponse response)
        {
            var invertProgress = response == ObjectSelectionResponse.Deselect;

            UpdateLineRenderFromSpline(spline, maxRandomPointOffset);
            UpdateUVLength();
            SpawnBeamParticles(duration, invertProgress);
            AnimateMaterialProgress(duration, invertProgress);
        }

        private void SpawnBeamParticles(float duration, bool invert)
        {
            int positionCount = lineRenderer.positionCount;
            for (int i = 0; i < positionCount; i++)
            {
                var position = lineRenderer.GetPosition(i);
                // When inverted, the index runs from count minus 1 down to 0, mirroring the forward
                // sweep.
                var particleProgressIndex = invert ? positionCount - 1 - i : i;
                // Delays span half the beam duration. Example: 4 points and duration 0.2 give 0,
                // 0.025, 0.05 and 0.075 seconds, or the reverse order when inverted.
                var delay = (particleProgressIndex / (float)positionCount) * duration * 0.5f;
                CreateBeamParticle(position, delay);
            }
        }

        private void CreateBeamParticle(Vector3 position, float delay)
        {
            // Each particle is a separate scene instance positioned in world space at the line
            // point.
            var particle = Instantiate(beamParticle, position, Quaternion.identity).GetComponent<ParticleSystem>();
            var main = particle.main;
            main.startDelay = delay;
            particle.Play();
        }
    }
}
