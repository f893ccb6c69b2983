/*
 * Editor helper that lays out the first six children as the faces of a box whenever inspector
 * values change. Children 0 to 5 go to plus and minus x, y and z at indicatorBoxSize, are turned
 * to their face's orientation and get one uniform scale. With fewer than six children nothing is
 * changed, and any children past the sixth are left alone.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class VisualIndicatorPlacementHelper : MonoBehaviour
    {
        /// <summary>
        /// Per-axis distance from the centre to each face, so the box spans twice these values.
        /// </summary>
        [SerializeField] private Vector3 indicatorBoxSize = Vector3.one;
        [SerializeField] private float scaleMultiplier = 1.0f;

        private Transform[] sides;

        private void OnValidate()
        {
            // The layout writes six fixed slots, so it waits until all six children exist.
            if (transform.childCount < 6)
            {
                return;
            }

            Initialize();
            SetPositions();
            SetRotations();
            SetScales();
        }

        private void Initialize()
        {
            sides = new Transform[6];
            for (int i = 0; i < 6; i++)
            {
                sides[i] = transform.GetChild(i);
            }
        }

        private void SetPositions()
        {
            // Example: size (1,2,3) places the children at (1,0,0), (-1,0,0), (0,2,0), (0,-2,0),
            // (0,0,3) and (0,0,-3), so the child order decides which face each one becomes.
            sides[0].localPosition = new Vector3(indicatorBoxSize.x, 0.0f, 0.0f);
            sides[1].localPosition = new Vector3(-indicatorBoxSize.x, 0.0f, 0.0f);
            sides[2].localPosition = new Vector3(0.0f, indicatorBoxSize.y, 0.0f);
            sides[3].localPosition = new Vector3(0.0f, -indicatorBoxSize.y, 0.0f);
            sides[4].localPosition = new Vector3(0.0f, 0.0f, indicatorBoxSize.z);
            sides[5].localPosition = new Vector3(0.0f, 0.0f, -indicatorBoxSize.z);
        }

        private void SetRotations()
        {
            // Each rotation matches the face position of the same index, and all six include the
            // same 180 degree roll about z.
            sides[0].localRotation = Quaternion.Euler(0.0f, 90.0f, 180.0f);
            sides[1].localRotation = Quaternion.Euler(0.0f, -90.0f, 180.0f);
            sides[2].localRotation = Quaternion.Euler(-90.0f, 0.0f, 180.0f);
            sides[3].localRotation = Quaternion.Euler(90.0f, 0.0f, 180.0f);
            sides[4].localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
            sides[5].localRotation = Quaternion.Euler(0.0f, 180.0f, 180.0f);
        }

        private void SetScales()
        {
            for (int i = 0; i < 6; i++)
            {
                sides[i].localScale = Vector3.one * scaleMultiplier;
            }
        }
    }
}
