/*
 * Unlocks one Steam achievement, named by the identifier set on this asset, whenever a scene
 * object that references the asset calls Trigger.
 */
using UnityEngine;
using Steamworks;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Prinetix.Swaperoo
{
    public class AchievementAsset : ScriptableObject
    {
        [SerializeField] string identifier;

        /// <summary>
        /// Because of Conditional, the compiler drops every call to Trigger where UNITY_STANDALONE
        /// is not defined. When Steam has not initialized, the request is dropped without a log.
        /// </summary>
        [Conditional("UNITY_STANDALONE")]
        public void Trigger()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            Debug.Log($"[{nameof(AchievementManager)}] Requesting achievement unlock: {identifier}");
            SteamUserStats.SetAchievement(identifier);
            SteamUserStats.StoreStats();
        }
    }
}
