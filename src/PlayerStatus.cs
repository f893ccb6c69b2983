/*
 * Holds the player's health as a singleton state machine. KillOverTime drains health while it is
 * called each frame; once the calls stop, Update waits a delay and then refills health to full.
 * Kill, or a drain that reaches zero, leads to the Dead state, which stops all further changes and
 * raises PlayerDeath once. HealthChanged listeners get health as a fraction of the maximum.
 */
using System;
using UnityEngine;
using AK.Wwise;

namespace Prinetix.Swaperoo
{
    public class PlayerStatus : MonoSingleton<PlayerStatus>
    {
        public enum DeathCause
        {
            None, Fall, Bomb, Sentry
        }

        public enum HealthState
        {
            Healthy, TakingDamage, InRecoveryDelay, Recovering, Dead
        }

        [SerializeField] private AK.Wwise.Event killInstantSoundEvent;
        [SerializeField] private AK.Wwise.Event killOverTimeSoundEvent;

        [SerializeField] private float recoveryTime = 1f;
        [SerializeField] private float recoveryStartDelay = 1f;

        [SerializeField] private AchievementAsset deathAchievement;

        public static event Action<DeathCause> PlayerDeath;
        public static event Action<float> HealthChanged;

        private HealthState healthState;

        private float currentHealth;
        private float timer;
        private bool damagedThisFrame;

        private const float MaxHealth = 100f;


        private void Start()
        {
            currentHealth = MaxHealth;
            NotifyHealthChanged();
        }

        private void Update()
        {
            if (healthState == HealthState.Dead)
                return;

            // Healthy has no case, so full health stays as it is until damage starts.
            switch(healthState)
            {
                case HealthState.TakingDamage:
                    DoTakingDamage();
                    break;

                case HealthState.InRecoveryDelay:
                    DoRecoveryDelay();
                    break;

                case HealthState.Recovering:
                    DoRecovery();
                    break;
            }
        }

        public static void KillOverTime(float time, DeathCause cause = DeathCause.None)
        {
            if (instance.healthState == HealthState.Dead)
                return;

            instance.KillOverTimeImpl(time, cause);
        }

        public static void Kill(DeathCause cause = DeathCause.None)
        {
            if (instance.healthState == HealthState.Dead)
                return;

            instance.killInstantSoundEvent.Post(instance.gameObject);
            instance.KillImpl(cause);
        }

        private void KillOverTimeImpl(float time, DeathCause cause)
        {
            if (healthState == HealthState.Dead)
                return;

            damagedThisFrame = true;
            healthState = HealthState.TakingDamage;

            // The drain empties full health in time seconds. A time of 0.5 gives 200 per second,
            // about 3.33 per frame at 60 frames per second, so 30 straight frames kill from full.
            float speed = MaxHealth / time;
            currentHealth -= speed * Time.deltaTime;
            NotifyHealthChanged();

            if (currentHealth <= 0f)
            {
                killOverTimeSoundEvent.Post(instance.gameObject);
                KillImpl(cause);
            }
        }

        private void KillImpl(DeathCause cause)
        {
            deathAchievement.Trigger();

            currentHealth = 0f;
            healthState = HealthState.Dead;
            NotifyHealthChanged();
            PlayerDeath?.Invoke(cause);
        }

        private void DoTakingDamage()
        {
            // The first frame with no damage call moves on to the delay. The timer is reset on
            // every damaged frame, so the delay counts from the last hit.
            if (!damagedThisFrame)
                healthState = HealthState.InRecoveryDelay;

            timer = recoveryStartDelay;
            damagedThisFrame = false;
        }

        private void DoRecoveryDelay()
        {
            timer -= Time.deltaTime;
            if (timer <= 0f)
            {
                timer = recoveryTime;
                healthState = HealthState.Recovering;
            }
        }

        private void DoRecovery()
        {
            timer -= Time.deltaTime;
            // The refill rate fills from zero in recoveryTime seconds, so starting from 40 it
            // takes 0.6 of recoveryTime. Damage during recovery switches back to TakingDamage.
            currentHealth += MaxHealth / recoveryTime * Time.deltaTime;
            NotifyHealthChanged();

            if (currentHealth >= MaxHealth)
            {
                currentHealth = MaxHealth;
                healthState = HealthState.Healthy;
            }
        }

        /// <summary>
        /// Reports health from 0 to 1, so 50 of 100 becomes 0.5.
        /// </summary>
        private void NotifyHealthChanged() => HealthChanged?.Invoke(currentHealth / MaxHealth);
    }
}
