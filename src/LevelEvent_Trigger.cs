using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// The action is completed until the tag trigger is triggered. Not to be used when event refers to the same trigger in the mean time.
    /// </summary>
    public class LevelEvent_Trigger : LevelEvent
    {
        [SerializeField] private TagTrigger trigger;

        [SerializeField, Tooltip("Starts checking the trigger before the level event is executed. If the trigger is triggered in that time, the voice over will play as soon as the event executes.")] private bool precheckTrigger;
        /// <summary>
        /// Stays true once set, so a second Execute does not wait for the trigger again.
        /// </summary>
        private bool triggeredBeforeExecution = false;

        protected override void OnInitialize(LevelLoadedArgs args)
        {
            if (trigger != null && precheckTrigger)
            {
                // Subscribed for the object's lifetime, so a trigger hit early counts when the
                // event later executes.
                trigger.Triggered += OnPlayerTriggered;
            }
        }

        private void OnPlayerTriggered()
        {
            triggeredBeforeExecution = true;
        }

        protected override IEnumerator Execute()
        {
            yield return base.Execute();

            // With no trigger assigned the event finishes at once.
            if (trigger != null && !triggeredBeforeExecution)
            {
                yield return new WaitForTagTrigger(trigger);
            }
        }
    }
}
