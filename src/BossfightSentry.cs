/*
 * Each time the object is enabled it plays the boss spawn animation and starts a coroutine that,
 * after ActivationDelay seconds of scaled game time, turns on the Sentry component and its
 * collider, which stay as they are until then.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class BossfightSentry : Swapable
    {
        [SerializeField] private float ActivationDelay = 3f;
        [SerializeField] private Sentry sentry;
        [SerializeField] private Collider sentryCollider;

        private void OnEnable()
        {
            PlayBossSpawnAnimation();

            StartCoroutine(ActivateAfterDelay());
        }

        private IEnumerator ActivateAfterDelay()
        {
            yield return new WaitForSeconds(ActivationDelay);

            sentry.enabled = true;
            sentryCollider.enabled = true;
        }
    }
}
