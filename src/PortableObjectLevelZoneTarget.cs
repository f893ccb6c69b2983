/*
 * Unlocks an achievement when this object has left every player zone, except while its respawn
 * animation is running, so leaving during a respawn does not count.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PortableObjectLevelZoneTarget : LevelZoneTarget
    {
        [SerializeField] RespawnObjectAnimation respawnAnimation;
        [SerializeField] AchievementAsset achievement;

        protected override void OnLeaveAllPlayerZones()
        {
            if (respawnAnimation != null
                && respawnAnimation.Animating)
            {
                return;
            }

            achievement.Trigger();
        }
    }
}
