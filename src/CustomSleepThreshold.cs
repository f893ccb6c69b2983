/*
 * Applies a configured sleep threshold to a Rigidbody when play starts; the editor Reset fills in
 * the body from the same GameObject if none is assigned.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class CustomSleepThreshold : MonoBehaviour
    {
        [SerializeField] private Rigidbody body;
        [SerializeField] private float sleepThreshold = 0.005f;

        private void Reset()
        {
            if (body == null)
                body = GetComponent<Rigidbody>();
        }

        private void Start()
        {
            body.sleepThreshold = sleepThreshold;
        }
    }
}
