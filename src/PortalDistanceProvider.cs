using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Maps a point to a 0..1 fade value: 0 on and outside the collider box, rising to 1 at the
    /// smaller TransitionBorder box inside it.
    /// </summary>
    public class PortalDistanceProvider : MonoBehaviour
    {
        [SerializeField] private BoxCollider boxCollider;
        [SerializeField] private Vector3 TransitionBorder = new Vector3(3, 7, 3);
        [SerializeField] private Color fadeColor;

        public Color FadeColor => fadeColor;

        public float GetTransitionProgressFromPoint(Vector3 point)
        {
            var pointLocalToCollider = transform.InverseTransformPoint(point);

            var size = boxCollider.size;
            var center = boxCollider.center;

            // Half extents, since the distance from the centre is measured along each axis.
            var minX = size.x / 2;
            var borderMinX = TransitionBorder.x / 2;
            // Example: size.x 10, border x 2 maps distance 5 to 0 and 1 to 1, so 3 gives 0.5.
            var transitionX = Remap(Mathf.Abs(pointLocalToCollider.x - center.x), 
                new Vector2(minX, borderMinX), new Vector2(0, 1));

            var minY = boxCollider.size.y / 2;
            var borderMinY = TransitionBorder.y / 2;
            var transitionY = Remap(Mathf.Abs(pointLocalToCollider.y - center.y), 
                new Vector2(minY, borderMinY), new Vector2(0, 1));

            var minZ = boxCollider.size.z / 2;
            var borderMinZ = TransitionBorder.z / 2;
            var transitionZ = Remap(Mathf.Abs(pointLocalToCollider.z - center.z), 
                new Vector2(minZ, borderMinZ), new Vector2(0, 1));

            // The smallest axis value wins, so the fade reaches 1 only when the point is within the
            // border on every axis; values outside the box are clamped.
            return Mathf.Clamp01(Mathf.Min(transitionX, transitionY, transitionZ));
        }
        private float Remap(float In, Vector2 InMinMax, Vector2 OutMinMax)
        {
            // A border half-size equal to the collider half-size divides by zero.
            return OutMinMax.x + (In - InMinMax.x) * (OutMinMax.y - OutMinMax.x) / (InMinMax.y - InMinMax.x);
        }

        private void OnDrawGizmosSelected()
        {
            if (boxCollider)
            {
                Gizmos.color = Color.white;
                Gizmos.matrix = transform.localToWorldMatrix;
                Gizmos.DrawWireCube(boxCollider.center, TransitionBorder);

                Gizmos.color = Color.black;
                Gizmos.DrawWireCube(boxCollider.center, boxCollider.size);
            }
        }
    }
}
