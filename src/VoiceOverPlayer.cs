/*
 * Singleton that plays one voice line at a time through Wwise and reports it through static
 * events. Play stops any current line, posts the new one with callbacks and records its playing
 * id. Update then reports the play position every frame. A line ends on its own end-of-event
 * callback, a Stop call or a level scene load. Each of these paths clears the id and raises
 * VoiceOverStopped.
 */
using System;
using UnityEngine.SceneManagement;

namespace Prinetix.Swaperoo
{
    public class VoiceOverPlayer : MonoSingleton<VoiceOverPlayer>
    {
        public static event Action<string> VoiceOverPlayed;
        public static event Action VoiceOverStopped;
        public static event Action<int> PlayPositionChanged;

        public static bool IsPlaying { get; private set; }

        /// <summary>
        /// Wwise reports source play positions only for events posted with
        /// AK_EnableGetSourcePlayPosition.
        /// </summary>
        const uint EventFlags = (uint)AkCallbackType.AK_EndOfEvent | (uint)AkCallbackType.AK_EnableGetSourcePlayPosition;

        static uint currentlyPlayingId;


        void OnEnable()
        {
            LevelLoadRequest.SceneLoaded += OnLevelSceneLoaded;
        }

        void OnDisable()
        {
            LevelLoadRequest.SceneLoaded -= OnLevelSceneLoaded;
        }

        void Update()
        {
            if (!IsPlaying)
            {
                return;
            }

            AKRESULT result = AkSoundEngine.GetSourcePlayPosition(currentlyPlayingId, out int position);
            // A failed query skips that frame instead of reporting a stale position.
            if (result == AKRESULT.AK_Success)
            {
                PlayPositionChanged?.Invoke(position);
            }
        }

        public static void Play(AK.Wwise.Event voiceOverEvent)
        {
            if (voiceOverEvent == null)
            {
                // A null event throws, while an invalid one only logs and leaves any current line
                // playing.
                throw new ArgumentNullException(nameof(voiceOverEvent));
            }

            if (!voiceOverEvent.IsValid())
            {
                UnityEngine.Debug.Log($"[{nameof(VoiceOverPlayer)}] Received empty or invalid voiceover event. No voiceover will be played.");
                return;
            }

            if (IsPlaying)
            {
                // Play does not raise VoiceOverStopped when it replaces a line; listeners see only
                // the next VoiceOverPlayed.
                AkSoundEngine.StopPlayingID(currentlyPlayingId);
            }

            currentlyPlayingId = voiceOverEvent.Post(instance.gameObject, EventFlags, VoiceOverEventCallback);
            IsPlaying = true;
            // The event name is the key SubtitlePlayer uses to find subtitles.
            VoiceOverPlayed?.Invoke(voiceOverEvent.Name);
        }

        public static void Stop()
        {
            if (!IsPlaying)
            {
                return;
            }

            AkSoundEngine.StopPlayingID(currentlyPlayingId);
            OnStop();
        }

        static void VoiceOverEventCallback(object cookie, AkCallbackType type, object info)
        {
            if (type == AkCallbackType.AK_EndOfEvent)
            {
                // An end callback from a line that Play already replaced carries the old id, so it
                // is ignored and the new line keeps playing.
                if (((AkEventCallbackInfo)info).playingID == currentlyPlayingId)
                {
                    OnStop();
                }
            }
        }

        static void OnLevelSceneLoaded(Scene scene, LevelLoadRequest request)
        {
            Stop();
        }

        static void OnStop()
        {
            currentlyPlayingId = 0;
            IsPlaying = false;
            VoiceOverStopped?.Invoke();
        }
    }
}
