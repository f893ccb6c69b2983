/*
 * Shows subtitles in step with the line VoiceOverPlayer is playing. When a line starts, it loads
 * the localized subtitle asset named by the event name, resets to the first entry and subscribes
 * to play-position updates. When the line stops, it hides the display and unsubscribes. Position
 * updates move through the entries forward only, using one index.
 */
using Prinetix.LionLocalization;
using SubtitlesParser.Classes;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SubtitlePlayer : MonoBehaviour
    {
        [SerializeField] SubtitleVisual visuals;

        private SubtitleAsset currentSubtitleAsset;
        private int currentSubtitleIndex;

        void OnEnable()
        {
            visuals.ClearAll();
            VoiceOverPlayer.VoiceOverPlayed += OnVoiceOverPlayed;
            VoiceOverPlayer.VoiceOverStopped += OnVoiceOverStopped;
        }

        void OnDisable()
        {
            VoiceOverPlayer.VoiceOverPlayed -= OnVoiceOverPlayed;
            VoiceOverPlayer.VoiceOverStopped -= OnVoiceOverStopped;
            // Also drops the position subscription, which is added only while a line plays.
            VoiceOverPlayer.PlayPositionChanged -= OnPlayPositionChanged;
        }

        void OnVoiceOverPlayed(string key)
        {
            currentSubtitleAsset = Localization.GetAsset<SubtitleAsset>(key);
            if (currentSubtitleAsset == null)
            {
                // Playback goes on; with no asset, the position handler shows nothing for this
                // line.
                Debug.LogWarning($"[{nameof(SubtitlePlayer)}] Subtitle asset not found for voice line {key}.");
            }

            currentSubtitleIndex = 0;
            // A new line that interrupts the previous one starts without its text.
            visuals.ClearText();
            // Removing first keeps a single subscription when one line interrupts another.
            VoiceOverPlayer.PlayPositionChanged -= OnPlayPositionChanged;
            VoiceOverPlayer.PlayPositionChanged += OnPlayPositionChanged;
        }

        void OnVoiceOverStopped()
        {
            currentSubtitleAsset = null;
            visuals.ClearAll();
            VoiceOverPlayer.PlayPositionChanged -= OnPlayPositionChanged;
        }

        void OnPlayPositionChanged(int playPosition)
        {
            if (currentSubtitleAsset == null)
            {
                return;
            }

            // Past the last entry, further positions are ignored until the next line starts.
            if (currentSubtitleIndex >= currentSubtitleAsset.Subtitles.Count)
            {
                return;
            }

            SubtitleItem subtitle = currentSubtitleAsset.Subtitles[currentSubtitleIndex];

            // Each update advances at most one entry. Example: for an entry spanning 1000 to 2500
            // ms, a position of 1200 shows its text and 2600 clears it and moves on; the next
            // entry is checked on the following update.
            if (playPosition >= subtitle.EndTime)
            {
                visuals.ClearText();
                currentSubtitleIndex++;
            }
            else if (playPosition >= subtitle.StartTime)
            {
                visuals.SetText(string.Join("\n", subtitle.Lines));
            }
        }
    }
}
