/*
 * Plays a voice line on each player death. The line is looked up by death cause in one of three
 * tables, chosen by the environment set on this component. A cause with no entry plays nothing,
 * and the None environment plays nothing for any cause.
 */
using AK.Wwise;
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class DeathVoiceOverController : MonoBehaviour
    {
        [SerializeField] Environment environment;
        [SerializeField] DeathCauseWwiseEventLookup skyEvents;
        [SerializeField] DeathCauseWwiseEventLookup hellEvents;
        [SerializeField] DeathCauseWwiseEventLookup bossEvents;

        void OnEnable()
        {
            PlayerStatus.PlayerDeath += OnPlayerDeath;
        }

        void OnDisable()
        {
            PlayerStatus.PlayerDeath -= OnPlayerDeath;
        }

        void OnPlayerDeath(PlayerStatus.DeathCause cause)
        {
            switch (environment)
            {
                case Environment.Sky:
                    PostEvent(skyEvents, cause);
                    break;
                case Environment.Hell:
                    PostEvent(hellEvents, cause);
                    break;
                case Environment.Boss:
                    PostEvent(bossEvents, cause);
                    break;
                case Environment.None:
                    break;
                default:
                    // Only reachable with a value outside the declared members, such as an integer
                    // cast to the enum.
                    throw new ArgumentOutOfRangeException();
            }
        }

        void PostEvent(DeathCauseWwiseEventLookup lookup, PlayerStatus.DeathCause cause)
        {
            // Missing causes are skipped quietly rather than treated as errors.
            if (lookup.TryGet(cause, out Event deathEvent))
            {
                VoiceOverPlayer.Play(deathEvent);
            }
        }

        /// <summary>
        /// Closed, serializable subclass of the generic table, so each lookup field can be filled
        /// in the inspector.
        /// </summary>
        [Serializable]
        public class DeathCauseWwiseEventLookup : LookupTable<PlayerStatus.DeathCause, Event> { }

        public enum Environment
        {
            None,
            Sky,
            Hell,
            Boss,
        }
    }
}
