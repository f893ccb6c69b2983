/*
 * Countdown-fuse bomb. StartDetonationTimer posts the warning sound and starts the timer. Update
 * counts it down, feeds the fraction left to the warning frequency and calls Detonate at zero. The
 * fuse can start by itself one frame after spawn, be started by a thrower or spawner, or be
 * started or shortened on hitting a target that asks for collision detonation. After detonation
 * the object is also destroyed, and disabling stops the warning sound.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class BossfightBomb : Bomb
    {
        [SerializeField]
        private Rigidbody rigidbody;
        [SerializeField]
        private bool startDetonationTimerOnEnable;
        [Tooltip("Only used if startDetonationTimerOnEnable is true.")]
        [SerializeField]
        private float detonationTime;
        [SerializeField]
        private bool enableDetonationOnCollision = true;
        [SerializeField]
        private AK.Wwise.Event spawnSoundEvent;
        [SerializeField]
        private AK.Wwise.Event warnSoundStartEvent;
        [SerializeField]
        private AK.Wwise.Event warnSoundStopEvent;
        [SerializeField] 
        private AK.Wwise.RTPC warnFrequencyRtpc;
        
        private float timer;
        private bool detonationTimerStarted;

        public Rigidbody Rigidbody => rigidbody;
        
        /// <summary>
        /// Start runs as a coroutine, so the fuse and spawn sound begin one frame after the spawn
        /// animation call.
        /// </summary>
        private IEnumerator Start()
        {
            PlayBossSpawnAnimation();
            yield return null;

            if (startDetonationTimerOnEnable)
            {
                StartDetonationTimer(detonationTime);
            }

            spawnSoundEvent.Post(gameObject);
        }

        private void OnDisable()
        {
            warnSoundStopEvent.Post(gameObject);
        }

        private void Update()
        {
            if (!detonationTimerStarted)
            {
                return;
            }
            
            timer -= Time.deltaTime;

            // Falls from 1 to 0 as the timer runs down and drives the warning sound frequency; a
            // zero fuse (a target without delay) is at 0 at once.
            float normalizedValue = detonationTime > 0 ? timer / detonationTime : 0;
            warnFrequencyRtpc.SetValue(gameObject, normalizedValue);

            if (timer <= 0)
            {
                Detonate();
                // Disabling the component stops Update, so Detonate is called only once even
                // though the timer stays at or below zero.
                enabled = false;
            }
        }

        public void StartDetonationTimer(float timeToDetonate)
        {
            warnSoundStartEvent.Post(gameObject);
            
            // detonationTime keeps the full fuse length for normalizing in Update; calling this
            // again restarts the fuse.
            detonationTime = timeToDetonate;
            timer = timeToDetonate;
            detonationTimerStarted = true;
        }

        private void OnCollisionEnter(Collision other)
        {
            if (!enableDetonationOnCollision)
            {
                return;
            }
            
            if (other.collider.TryGetComponent(out IBombTarget bombTarget))
            {
                if (bombTarget.DetonateOnCollision)
                {
                    // With a running fuse only a shorter delay takes effect: with 2 seconds left,
                    // a target delay of 0.5 leaves 0.5, while a delay of 5 keeps 2.
                    float detonationDelay = Mathf.Min(timer, bombTarget.CollisionDetonationDelay);
                    if (detonationTimerStarted)
                    {
                        timer = detonationDelay;
                    }
                    else
                    {
                        // Without a running fuse the timer is still 0, so the target's delay is used.
                        StartDetonationTimer(bombTarget.CollisionDetonationDelay);
                    }
                }
            }
        }

        protected override void DisableBomb()
        {
            base.DisableBomb();
            // Destroying after the base deactivation removes the spawned instance entirely.
            Destroy(gameObject);
        }
    }
}
