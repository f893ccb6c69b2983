/*
 * Unlocks the assigned achievement as soon as this object starts in a scene.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class AchievementTrigger : MonoBehaviour
    {
        [SerializeField] AchievementAsset achievement;

        void Start()
        {
            achievement.Trigger();
        }
    }
}
