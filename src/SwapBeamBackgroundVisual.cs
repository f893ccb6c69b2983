/*
 * Background beam layer: it samples the spline onto the line without jitter and sets the UV
 * length. It then sweeps _Progress, reversed for a Deselect response, and fades _Alpha from 0 to 1
 * along alphaCurve.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Splines;

namespace Prinetix.Swaperoo
{
    public class SwapBeamBackgroundVisual : SwapBeamVisual
    {
        [SerializeField] private float alphaDuration = 0.5f;
        [SerializeField] private AnimationCurve alphaCurve;

        private Tween alphaTween;

        public override void Play(Spline spline, float duration, ObjectSelectionResponse response)
        {
            var invertProgress = response == ObjectSelectionResponse.Deselect;
            
            UpdateLineRenderFromSpline(spline, 0.0f);
            UpdateUVLength();

            AnimateMaterialProgress(duration, invertProgress);
            AnimateAlpha();
        }

        private void AnimateAlpha()
        {
            // The previous alpha fade is stopped first so a replay does not leave two tweens
            // writing _Alpha.
            alphaTween.Stop();
            alphaTween = lineRendererMaterial
                .DOFloat(1.0f, "_Alpha", alphaDuration)
                .SetEase(alphaCurve)
                .From(0.0f);
        }
    }
}
