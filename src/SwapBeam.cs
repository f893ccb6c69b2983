/*
 * Draws a swap beam as a randomized curve. ShootBeam builds a four-knot Bezier spline from the
 * source to the target. The two middle knots are pushed off the straight line in random directions
 * by a set radius at set fractions of its length. The spline, duration and response go to every
 * assigned visual, and missing entries are skipped. Each shot gets new random offsets, so repeated
 * beams bend differently.
 */
using AK.Wwise;
using UnityEngine;
using UnityEngine.Splines;

namespace Prinetix.Swaperoo
{
    public class SwapBeam : MonoBehaviour
    {
        [SerializeField] private float duration = 0.2f;
        /// <summary>
        /// Defaults put the first bend at 60% of the way with a 0.4 radius and the second at 85%
        /// with a 0.15 radius, so the beam straightens near the target.
        /// </summary>
        [SerializeField] private float firstLineOffsetNormalizedPosition = 0.6f;
        [SerializeField] private float firstLineOffsetRadius = 0.4f;
        [SerializeField] private float secondLineOffsetNormalizedPosition = 0.85f;
        [SerializeField] private float secondLineOffsetRadius = 0.15f;
        [SerializeField] private SwapBeamVisual[] swapBeamVisuals;

        public void ShootBeam(Vector3 from, Vector3 to, ObjectSelectionResponse response)
        {
            Spline beamSpline = CreateBeamSpline(from, to);
            foreach (var swapBeamVisual in swapBeamVisuals)
            {
                if (swapBeamVisual)
                {
                    swapBeamVisual.Play(beamSpline, duration, response);
                }
            }
        }

        private Spline CreateBeamSpline(Vector3 from, Vector3 to)
        {
            BezierKnot startPoint = new BezierKnot(from);
            BezierKnot firstLinePoint = RandomCircleOffsetKnot(from, to, firstLineOffsetNormalizedPosition,
                firstLineOffsetRadius);
            BezierKnot secondLinePoint = RandomCircleOffsetKnot(from, to, secondLineOffsetNormalizedPosition,
                secondLineOffsetRadius);
            BezierKnot endPoint = new BezierKnot(to);

            // Tangents lie along the beam direction and scale with its length: 10% out of the
            // start, 30% either side of the first bend and 15% either side of the second.
            Vector3 normal = (to - from).normalized;
            float magnitude = (to - from).magnitude;
            startPoint.TangentOut = normal * magnitude * 0.1f;
            firstLinePoint.TangentIn = -normal * magnitude * 0.3f;
            firstLinePoint.TangentOut = normal * magnitude * 0.3f;
            secondLinePoint.TangentIn = -normal * magnitude * 0.15f;
            secondLinePoint.TangentOut = normal * magnitude * 0.15f;
            endPoint.TangentIn = -normal * 0.1f;

            BezierKnot[] points =
            {
                startPoint,
                firstLinePoint,
                secondLinePoint,
                endPoint
            };
            return new Spline(points);
        }

        private BezierKnot RandomCircleOffsetKnot(
            Vector3 from,
            Vector3 to,
            float normalizedPosition,
            float radius)
        {
            Vector3 line = to - from;
            float magnitude = line.magnitude;
            // Example: from (0,0,0) to (0,0,10) at 0.6 gives a circle centre of (0,0,6).
            Vector3 offsetPosition = from + line.normalized * magnitude * normalizedPosition;
            float randomAngle = Random.Range(0f, 360f);
            return new BezierKnot(PositionOnCircle(offsetPosition, line.normalized, radius, randomAngle));
        }

        /// <summary>
        /// Builds two unit axes perpendicular to normal and walks the circle in that plane. For
        /// normal (0,0,1) the axes are (1,0,0) and (0,1,0), so angle 90 with radius 0.4 around
        /// (0,0,6) gives (0,0.4,6).
        /// </summary>
        private Vector3 PositionOnCircle(Vector3 position, Vector3 normal, float radius, float angle)
        {
            float angleInRadians = angle * Mathf.PI / 180f;
            Vector3 tangent = Vector3.Cross(Vector3.up, normal).normalized;
            // Crossing with up gives zero when the beam is vertical, so right is used as the
            // fallback reference axis.
            if (tangent == Vector3.zero)
            {
                tangent = Vector3.Cross(Vector3.right, normal).normalized;
            }
            Vector3 bitangent = Vector3.Cross(normal, tangent);

            float cos = Mathf.Cos(angleInRadians) * radius;
            float sin = Mathf.Sin(angleInRadians) * radius;

            return position + tangent * cos + bitangent * sin;
        }
    }
}
