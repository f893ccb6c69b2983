/*
 * Lets a bomb suppress a sentry for a fixed time. Each detonation starts suppression, restarts the
 * countdown at suppressionTime and follows only the latest bomb's Respawned event. Suppression
 * ends when the countdown, reduced by scaled frame time, runs out or when that bomb respawns,
 * whichever comes first.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SentryBombTarget : MonoBehaviour, IBombTarget
    {
        [SerializeField] private float suppressionTime = 10f;
        [SerializeField] private Sentry sentry;

        private float currentSuppressionTimer;
        private IRespawnable lastBomb;

        public bool DetonateOnCollision => false;
        public float CollisionDetonationDelay => 0f;
        /// <summary>
        /// Reset runs in the editor when the component is added or reset, and fills in a Sentry
        /// from the same object if none is assigned.
        /// </summary>
        private void Reset()
        {
            if (!sentry)
            {
                sentry = GetComponent<Sentry>();
            }
        }

        private void Update()
        {
            if (currentSuppressionTimer > 0)
            {
                currentSuppressionTimer -= Time.deltaTime;
            }
            else if (sentry.Suppressed)
            {
                // This runs once per suppression, because StopSuppressing clears Suppressed and
                // later frames skip this branch.
                sentry.StopSuppressing();
                lastBomb.Respawned -= OnBombRespawned;
            }
        }

        public void OnBombDetonated(Bomb bomb)
        {
            sentry.StartSuppressing();
            currentSuppressionTimer = suppressionTime;

            // The earlier bomb is unsubscribed so that only the newest one can end suppression
            // early.
            if (lastBomb != null)
            {
                lastBomb.Respawned -= OnBombRespawned;
            }

            bomb.Respawned += OnBombRespawned;
            lastBomb = bomb;
        }

        private void OnBombRespawned(IRespawnable bomb)
        {
            // A respawn of any other bomb is ignored.
            if (bomb == lastBomb)
            {
                sentry.StopSuppressing();
                currentSuppressionTimer = 0;
                bomb.Respawned -= OnBombRespawned;
                lastBomb = null;
            }
        }
    }
}
