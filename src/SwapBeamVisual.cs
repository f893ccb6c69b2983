/*
 * Base for beam layers. Subclasses implement Play and combine its helpers: a spline sampled into
 * the LineRenderer at pointsPerUnit points per unit of length, a UV length set to the segment
 * count, and a linear _Progress sweep over the given duration. The sweep runs from 0 to 1, or from
 * 1 to 0 when inverted.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Splines;

namespace Prinetix.Swaperoo
{
    public abstract class SwapBeamVisual : MonoBehaviour
    {
        [SerializeField] protected LineRenderer lineRenderer;
        [SerializeField] protected float pointsPerUnit = 0.5f;
        [SerializeField] protected float deselectDelay = 0.15f;

        private static readonly int UVLengthID = Shader.PropertyToID("_UVLength");

        protected Material lineRendererMaterial => lineRenderer.material;
        
        public abstract void Play(Spline spline, float duration, ObjectSelectionResponse response);

        protected void UpdateLineRenderFromSpline(Spline spline, float maxRandomOffset)
        {
            // Example: a 10 unit spline at 0.5 points per unit gives 5 points at t 0, 0.25, 0.5,
            // 0.75 and 1. Splines shorter than 2 units give fewer than 2 points.
            int count = Mathf.FloorToInt(pointsPerUnit * spline.GetLength());
            lineRenderer.positionCount = count;
            for (int i = 0; i < count; i++)
            {
                // Samples run from t = 0 to 1, so the last point sits on the spline end.
                var pos = spline.EvaluatePosition(i / Mathf.Max(1f, count - 1));
                // Offsets are drawn independently per axis in the range from minus to plus
                // maxRandomOffset; 0 gives a smooth line.
                var randomOffsetX = Random.Range(-maxRandomOffset, maxRandomOffset);
                var randomOffsetY = Random.Range(-maxRandomOffset, maxRandomOffset);
                var randomOffsetZ = Random.Range(-maxRandomOffset, maxRandomOffset);
                var randomOffset = new Vector3(randomOffsetX, randomOffsetY, randomOffsetZ);
                Vector3 offsetPos;
                // The end samples are never jittered, so the line stays pinned to the beam's
                // source and its end.
                if (i == 0 || i == count - 1)
                {
                    offsetPos = pos;
                }
                else
                {
                    offsetPos = (Vector3)pos + randomOffset;
                }
                lineRenderer.SetPosition(i, offsetPos);
            }
        }

        protected void UpdateUVLength()
        {
            // The UV length is the number of segments, one less than the point count, so 5 points
            // give 4.
            lineRendererMaterial.SetFloat(UVLengthID, lineRenderer.positionCount - 1);
        }

        protected void AnimateMaterialProgress(float duration, bool invert)
        {
            float startValue = invert ? 1.0f : 0.0f;
            float endValue = invert ? 0.0f : 1.0f;
            // The tween is not stored, so a new call does not stop an earlier sweep on the same
            // material.
            lineRendererMaterial
                .DOFloat(endValue, "_Progress", duration)
                .From(startValue)
                .SetEase(Ease.Linear);
        }
    }
}
