/*
 * Completes the most recently announced level load request when a player-tagged collider enters
 * this trigger, and also posts an enter sound and may award an achievement. The request arrives
 * through the static LevelReady event, which is subscribed in Awake and removed in OnDestroy so
 * that a destroyed portal is not left on the static event.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LoadingRoomPortal : MonoBehaviour
    {
        [SerializeField] private ScriptableTag playerTag;
        [SerializeField] private AK.Wwise.Event enterSoundEvent;
        [SerializeField] private AchievementAsset portableAchievement;

        private LevelLoadRequest loadRequest;

        private void Awake()
        {
            LevelLoadRequest.LevelReady += OnLevelReady;
        }

        private void OnDestroy()
        {
            LevelLoadRequest.LevelReady -= OnLevelReady;
        }

        private void OnLevelReady(LevelLoadRequest request)
        {
            // A later event replaces the stored request, so only the newest one is completed.
            loadRequest = request;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.IsTaggedAs(playerTag))
            {
                enterSoundEvent.Post(gameObject);
                CheckForPortableAchievement(other);
                // If LevelReady has not fired yet, entering only plays the sound and runs the
                // achievement check.
                loadRequest?.Complete();
            }
        }

        private void CheckForPortableAchievement(Collider other)
        {
            // The achievement is awarded only if the entering object has a picker that is carrying
            // something and the achievement asset is assigned.
            if (other.TryGetComponent(out PortableObjectPicker picker) && picker.IsCarrying)
            {
                if (portableAchievement) portableAchievement.Trigger();
            }
        }
    }
}
