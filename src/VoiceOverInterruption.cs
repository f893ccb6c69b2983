/*
 * When the player enters the level-end portal while a voice line is still playing, replaces that
 * line with another and unlocks an achievement. Otherwise nothing happens.
 */
using AK.Wwise;
using UnityEngine;
using Event = AK.Wwise.Event;

namespace Prinetix.Swaperoo
{
    public class VoiceOverInterruption : MonoBehaviour
    {
        [SerializeField] LevelEndPortal portal;
        [SerializeField] AchievementAsset achievement;
        [SerializeField] Event voiceOverEvent;

        void OnEnable()
        {
            portal.PlayerEntered += OnPlayerEntered;
        }

        void OnDisable()
        {
            portal.PlayerEntered -= OnPlayerEntered;
        }

        void OnPlayerEntered()
        {
            if (VoiceOverPlayer.IsPlaying)
            {
                VoiceOverPlayer.Play(voiceOverEvent);
                achievement.Trigger();
            }
        }
    }
}
