/*
 * Bends the player's look velocity toward an aim box when the option is on and a ray from the
 * injected source first hits a collider with the aim box tag. The blend weight is the strength
 * times a target value. That value grows as the ray's hit point lies farther from the box's edge
 * lines and shrinks as the box's top edge gets wider on screen. Initialize must run before
 * AdjustLookVelocity, since it sets the ray source and reads the option. The edge buffer is
 * refilled on each call before the distance and coverage steps read it.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinetix.Swaperoo
{
    public class AimAssist : MonoBehaviour
    {
        /// <summary>
        /// Largest share of the blend toward the box, reached when the target value is 1.
        /// </summary>
        [SerializeField] private float aimAssistStrength = 0.3f;
        /// <summary>
        /// Smallest steering magnitude while there is movement input, so the assist still turns the
        /// view when the look input is still.
        /// </summary>
        [SerializeField] private float playerMovementStrength = 0.2f;
        /// <summary>
        /// Distance from the nearest edge line at which the distance factor reaches 1; hits closer
        /// to an edge get a smaller factor.
        /// </summary>
        [SerializeField] private float reticleDistanceThreshold = 1.5f;
        [SerializeField] private float minPowerWidthCoverage = 0.25f;
        /// <summary>
        /// OnValidate keeps this no greater than minPowerWidthCoverage, so the coverage factor
        /// falls as the box gets wider. With 0.25 and 0.1, a coverage of 0.1 or less gives 1, 0.175
        /// gives 0.5 and 0.25 or more gives 0.
        /// </summary>
        [SerializeField] private float maxPowerWidthCoverage = 0.1f;
        [SerializeField] private LayerMask aimAssistLayerMask;
        [SerializeField] private ScriptableTag aimBoxTag;
        
        private IRaycastSource raycastSource;
        /// <summary>
        /// Reused on each adjusted frame; holds the left, top, right and bottom edges in that
        /// order, and the top edge is the one measured on screen.
        /// </summary>
        private readonly BoxEdge[] boxEdgeBuffer = new BoxEdge[4];
        private const string optionID = "AimAssist";
        private bool aimAssistEnabled;

        private void OnValidate()
        {
            maxPowerWidthCoverage = Mathf.Min(minPowerWidthCoverage, maxPowerWidthCoverage);
        }

        private void OnDestroy()
        {
            RuntimeOptions.RemoveOptionChangedListener(optionID, OnAimAssistOptionChanged);
        }

        public void Initialize(IRaycastSource raycastSource)
        {
            this.raycastSource = raycastSource;
            
            RuntimeOptions.AddOptionChangedListener(optionID, OnAimAssistOptionChanged);
            // Reading the option right away sets the enabled flag without waiting for a change.
            OnAimAssistOptionChanged();
        }

        public Vector2 AdjustLookVelocity(Vector2 lookVelocity)
        {
            if (aimAssistEnabled && TryGetAimBox(out var aimBoxHit))
            {
                var targetValue = CalculateTargetValue(aimBoxHit);
                var aimAssistInput = CalculateAimAssistInput(aimBoxHit);
                // Example: with no look input and movement held, the magnitude is 0.2, so the view
                // still drifts toward the box; with no movement and no look input the target
                // velocity is zero.
                var inputMagnitude = PlayerInput.Move.magnitude > 0
                    ? Mathf.Max(lookVelocity.magnitude, playerMovementStrength)
                    : lookVelocity.magnitude;
                var targetVelocity = aimAssistInput.normalized * inputMagnitude;
                // Example: strength 0.3 and target value 1 give 0.3, so the result is 70 percent
                // of the input plus 30 percent of the steered velocity.
                var lerp = aimAssistStrength * targetValue;
                
                return Vector2.Lerp(lookVelocity, targetVelocity, lerp);
            }
            return lookVelocity;
        }

        private bool TryGetAimBox(out RaycastHit hit)
        {
            // The ray has no length limit and can hit trigger colliders; only the first hit on the
            // mask is checked for the tag, so a collider in front without the tag ends the assist
            // for that frame.
            return Physics.Raycast(raycastSource.GetRay(), out hit, float.MaxValue, aimAssistLayerMask,
                QueryTriggerInteraction.Collide) && hit.collider.IsTaggedAs(aimBoxTag);
        }

        private Vector2 CalculateAimAssistInput(RaycastHit aimBoxHit)
        {
            // Pitch is measured in the plane across this object's right axis and yaw around world
            // up, both in degrees; the caller uses only the direction of the result, since it
            // normalizes it.
            var directionToBox = (aimBoxHit.transform.position - transform.position).normalized;
            var forwardProjectedOntoRight = Vector3.ProjectOnPlane(transform.forward, transform.right);
            var directionToBoxProjectedOntoRight = Vector3.ProjectOnPlane(directionToBox, transform.right);
            var pitchAngle = Vector3.SignedAngle(forwardProjectedOntoRight, directionToBoxProjectedOntoRight,
                transform.right);
            var forwardProjectedOntoUp = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
            var directionToBoxProjectedOntoUp = Vector3.ProjectOnPlane(directionToBox, Vector3.up);
            var yawAngle = Vector3.SignedAngle(forwardProjectedOntoUp, directionToBoxProjectedOntoUp,
                Vector3.up);
            // Yaw goes first and the pitch sign is flipped to fit the look-velocity convention of
            // the caller.
            return new Vector2(yawAngle, -pitchAngle);
        }

        private float CalculateTargetValue(RaycastHit aimBoxHit)
        {
            // The cast requires every collider with the aim box tag to be a BoxCollider; any other
            // collider type throws here.
            var boxCollider = (BoxCollider)aimBoxHit.collider;
            var worldCenter = boxCollider.transform.TransformPoint(boxCollider.center);
            
            CalculateAimBox(boxCollider, worldCenter);

            var distance = CalculateDistanceFromBoxEdges(aimBoxHit.point, worldCenter);
            // Example: a 2 by 2 box hit at its center is 1 unit from every edge line, so with a
            // 1.5 threshold the factor is about 0.67.
            var distanceFactor = Mathf.InverseLerp(0, reticleDistanceThreshold, distance);
            var screenCoverage = CalculateAimBoxScreenCoverage();

            return distanceFactor * Mathf.InverseLerp(minPowerWidthCoverage, maxPowerWidthCoverage, screenCoverage);
        }

        private void CalculateAimBox(BoxCollider boxCollider, Vector3 worldCenter)
        {
            // Half extents with z zeroed put the four corners on the box's local mid plane, an
            // outline of the box through its center; TransformVector applies the box's rotation
            // and scale.
            var size = boxCollider.size / 2;
            size = Vector3.Scale(size, new Vector3(1, 1, 0));
            var boxTransform = boxCollider.transform;
            var cornerBottomLeft = worldCenter + boxTransform.TransformVector(new Vector3(-size.x, -size.y));
            var cornerTopLeft = worldCenter + boxTransform.TransformVector(new Vector3(-size.x, size.y));
            var cornerTopRight = worldCenter + boxTransform.TransformVector(new Vector3(size.x, size.y));
            var cornerBottomRight = worldCenter + boxTransform.TransformVector(new Vector3(size.x, -size.y));
            
            boxEdgeBuffer[0] = new BoxEdge { A = cornerBottomLeft, B = cornerTopLeft };
            boxEdgeBuffer[1] = new BoxEdge { A = cornerTopLeft, B = cornerTopRight };
            boxEdgeBuffer[2] = new BoxEdge { A = cornerTopRight, B = cornerBottomRight };
            boxEdgeBuffer[3] = new BoxEdge { A = cornerBottomRight, B = cornerBottomLeft };
        }

        private float CalculateDistanceFromBoxEdges(Vector3 point, Vector3 worldCenter)
        {
            var closestDistance = float.MaxValue;
            
            // Keeps the smallest of the four edge distances.
            foreach (var aimBoxEdge in boxEdgeBuffer)
                    {
                        var distance = CalculateDistanceFromEdge(point, aimBoxEdge);

                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                        }
                    }

            return closestDistance;
        }

        private float CalculateAimBoxScreenCoverage()
        {
            var mainCamera = MainCamera.Camera;
            var start = mainCamera.WorldToScreenPoint(boxEdgeBuffer[1].A);
            var end = mainCamera.WorldToScreenPoint(boxEdgeBuffer[1].B);
            var measuredEdge = end - start;
            
            // Example: a top edge spanning 480 pixels at equal depth on a 1920-pixel-wide screen
            // gives 0.25.
            return measuredEdge.magnitude / Screen.width;
        }

        private static float CalculateDistanceFromEdge(Vector3 point, BoxEdge edge)
        {
            // The projection is not clamped between A and B, so this is the distance to the
            // infinite line through the edge, not to the segment.
            var edgeDirection = (edge.B - edge.A).normalized;
            var edgeStartToPoint = point - edge.A;
            var dotProduct = Vector3.Dot(edgeStartToPoint, edgeDirection);
            var closestPointOnEdge = edge.A + dotProduct * edgeDirection;
            
            return (point - closestPointOnEdge).magnitude;
        }

        private void OnAimAssistOptionChanged()
        {
            // If the option is missing or not a bool, the flag keeps its previous value, which
            // starts as false.
            if (RuntimeOptions.TryGetOption(optionID, out Option<bool> boolOption))
            {
                aimAssistEnabled = boolOption.Value;
            }
            
            Debug.Log($"[Aim Assist] Enabled: {aimAssistEnabled}");
        }

        private struct BoxEdge
        {
            public Vector3 A;
            public Vector3 B;
        }
    }
}
