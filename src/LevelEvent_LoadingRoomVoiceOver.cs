/*
 * Plays a level's loading room voice over and opens the exit portal. OnInitialize reads the voice
 * over from the level data. It opens the portal at once if the loaded level is not the current
 * one, if the monologue or the game is already finished, or if the override is set. Otherwise the
 * portal opens only after the voice over ends or is skipped, and the monologue is then saved as
 * finished.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelEvent_LoadingRoomVoiceOver : LevelEvent
    {
        [SerializeField] private LevelExitPortalAnimation portal;

        [SerializeField, Tooltip("Makes sure, that the potal always unlocks as soon as the Voice line is triggered. Not just if level was played already")] private bool overrideUnlockPortalInstantly;

        private AK.Wwise.Event voiceOverEvent;
        private bool unlockPortalInstantly;

        private void OnDestroy()
        {
            VoiceOverPlayer.Stop();
        }

        protected override void OnInitialize(LevelLoadedArgs args)
        {
            var levelData = LevelManager.GetLevelData(args.LevelIndex);

            if (levelData != null)
            {
                voiceOverEvent = levelData.LoadingRoomVoiceOver;
            }

            if (args.LevelIndex != LevelManager.CurrentLevelIndex ||
                SaveFile.Current.MonologueFinished ||
                SaveFile.Current.GameFinished || overrideUnlockPortalInstantly)
            {
                unlockPortalInstantly = true;
            }
        }

        public override void OnSequenceSkip()
        {
            VoiceOverPlayer.Stop();

            // Skipping counts as having heard the monologue, so it is stored and saved just like a
            // completed playback.
            if (!unlockPortalInstantly)
            {
                SaveFile.Current.MonologueFinished = true;
                SaveFile.Current.Save();
            }

            portal.SetPortalActive(true);
        }

        protected override IEnumerator Execute()
        {
            yield return base.Execute();

            // Without a valid voice over the portal opens straight away and nothing is written to
            // the save file.
            if (voiceOverEvent == null || !voiceOverEvent.IsValid())
            {
                portal.SetPortalActive(true);
                yield break;
            }

            if (unlockPortalInstantly)
            {
                portal.SetPortalActive(true);
            }

            VoiceOverPlayer.Play(voiceOverEvent);
            yield return new WaitForVoiceOver();

            if (!unlockPortalInstantly)
            {
                SaveFile.Current.MonologueFinished = true;
                SaveFile.Current.Save();
                portal.SetPortalActive(true);
            }
        }
    }
}
