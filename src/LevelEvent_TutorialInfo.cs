/*
 * Guides the player through a tutorial action. It starts listening for the action, optionally
 * plays a voice over, then shows a pop-up until the action is performed. Skipping or destroying
 * the event stops the voice over, closes the pop-up, fires the after-voice-over event and stops
 * listening.
 */
using System.Collections;
using Prinetix.MangoMenus;
using UnityEngine;
using UnityEngine.Events;

namespace Prinetix.Swaperoo
{
    public class LevelEvent_TutorialInfo : LevelEvent
    {
        [SerializeField] TutorialAction playerAction;
        [SerializeField] private AK.Wwise.Event initialVoiceOver;
        [SerializeField, Min(0), Tooltip("In seconds")] private float delayAfterVoiceOver = 3;
        [SerializeField, Tooltip("Wait until the voice over is finished to continue event sequence execution.")] bool waitForVoiceOver;
        [SerializeField, Min(0), Tooltip("In seconds")] private float delayBeforeVoiceOver;
        [SerializeField] private UnityEvent afterVoiceOverEvent; 
        [SerializeField] private Identifier popUpID;
        [SerializeField] private bool popUpVisibleInVoiceOver = true;
        [SerializeField, Min(0), Tooltip("In seconds")] private double minPopUpDuration = 3;

        private void OnDestroy()
        {
            CancelBehaviour();
        }

        public override void OnSequenceSkip()
        {
            CancelBehaviour();
        }

        protected override IEnumerator Execute()
        {
            yield return base.Execute();

            playerAction.StartListenForAction();

            if (initialVoiceOver != null && initialVoiceOver.IsValid())
            {
                yield return new WaitForSeconds(delayBeforeVoiceOver);
                VoiceOverPlayer.Play(initialVoiceOver);

                if (waitForVoiceOver)
                {
                    yield return new WaitForVoiceOver();
                    yield return new WaitForSeconds(delayAfterVoiceOver);
                }
                else
                {
                    // Ends early when the player performs the action during the voice over, and
                    // the extra delay is then skipped as well.
                    yield return WaitForVoiceOverOrPlayerAction();
                }
            }

            afterVoiceOverEvent?.Invoke();

            // Show pop up for a certain time after the voice over was played
            if (!playerAction.WasPerformed())
            {
                // If the pop-up stays open on every pass through the loop, this keeps DateTime's
                // default value, so the later minimum-duration wait ends at once.
                var popUpOpenTime = new System.DateTime();

                do
                {
                    // Reopens the pop-up whenever it is closed. With popUpVisibleInVoiceOver off,
                    // it holds the pop-up back while a voice over plays. Each open resets the
                    // start time.
                    if ((popUpVisibleInVoiceOver || !VoiceOverPlayer.IsPlaying) && !PanelManager.OpenPanels.Contains(popUpID))
                    {
                        popUpOpenTime = System.DateTime.Now;
                        popUpID.RequestOpen();
                    }

                    yield return null;
                }
                while (!playerAction.WasPerformed());

                if (PanelManager.OpenPanels.Contains(popUpID))
                {
                    // Keeps the pop-up open for at least minPopUpDuration from its last opening;
                    // for example, opened 1 s ago with a 3 s minimum, it waits about 2 s more.
                    yield return new WaitForSecondsFrom(popUpOpenTime, minPopUpDuration);
                    popUpID.RequestClose();
                }
            }

            playerAction.StopListenForAction();
        }

        private IEnumerator WaitForVoiceOverOrPlayerAction()
        {
            while (VoiceOverPlayer.IsPlaying && !playerAction.WasPerformed())
                yield return null;

            if (!playerAction.WasPerformed())
                yield return new WaitForSeconds(delayAfterVoiceOver);
        }

        private void CancelBehaviour()
        {
            VoiceOverPlayer.Stop();

            if (PanelManager.OpenPanels.Contains(popUpID))
                popUpID.RequestClose();

            // Fires the after-voice-over event here too, so its listeners run even when the voice
            // over never finished.
            afterVoiceOverEvent?.Invoke();
            playerAction.StopListenForAction();
        }
    }
}
