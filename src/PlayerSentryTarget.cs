/*
 * Lets sentry beams damage the player. Beam entries and exits are counted, and while at least one
 * beam is on the target, each frame drains health through PlayerStatus with the sentry cause.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinetix.Swaperoo
{
    public class PlayerSentryTarget : MonoBehaviour, ISentryTarget
    {
        [SerializeField] private Transform sentryTargetPosition;
        [SerializeField][FormerlySerializedAs("deathTimerDuration")] 
        private float playerKillTime = 0.5f;

        private int sentryHitCount;
        private bool isDead;
        private float deathTimer;


        /// <summary>
        /// Keeps the sentries that listen; the target is always active, so it is not raised.
        /// </summary>
        public event Action<ISentryTarget> ActiveTargetStatusChanged;

        public bool IsActiveTarget => true;
        public Vector3 Position => sentryTargetPosition.position;
        private bool beingHit => sentryHitCount > 0;


        private void Update()
        {
            if(beingHit)
            {
                // KillOverTime has to be called every frame to keep damage going. If two beams
                // enter and one leaves, the count is 1, so damage continues.
                PlayerStatus.KillOverTime(playerKillTime, PlayerStatus.DeathCause.Sentry);
            }
        }

        public void OnSentryBeamEnter()
        {
            sentryHitCount++;
        }

        public void OnSentryBeamExit()
        {
            sentryHitCount--;
        }
    }
}
