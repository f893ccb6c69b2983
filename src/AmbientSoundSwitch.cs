/*
 * Applies one Wwise switch value through AmbientSoundManager at a single moment chosen in the
 * inspector: Awake, Start, level load, or when this level event executes. Each hook returns early
 * unless it matches the chosen moment. Never leaves the switch untouched.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class AmbientSoundSwitch : LevelEvent, ILevelLoadHandler
    {
        [SerializeField] SetSwitchEvent setSwitchEvent;
        [SerializeField] AK.Wwise.Switch ambientSoundSwitch;

        void Awake()
        {
            if (setSwitchEvent != SetSwitchEvent.Awake)
            {
                return;
            }

            AmbientSoundManager.SetSwitch(ambientSoundSwitch);
        }

        void Start()
        {
            if (setSwitchEvent != SetSwitchEvent.Start)
            {
                return;
            }

            AmbientSoundManager.SetSwitch(ambientSoundSwitch);
        }

        public void OnLevelLoaded(LevelLoadedArgs args)
        {
            if (setSwitchEvent != SetSwitchEvent.OnLevelLoaded)
            {
                return;
            }

            AmbientSoundManager.SetSwitch(ambientSoundSwitch);
        }

        protected override IEnumerator Execute()
        {
            // The base level-event behaviour runs to completion before the switch is set.
            yield return base.Execute();

            if (setSwitchEvent != SetSwitchEvent.LevelEvent)
            {
                yield break;
            }

            AmbientSoundManager.SetSwitch(ambientSoundSwitch);
        }

        /// <summary>
        /// Picks which of the four hooks applies the switch. Never matches no hook.
        /// </summary>
        private enum SetSwitchEvent
        {
            Never,
            Awake,
            Start,
            OnLevelLoaded,
            LevelEvent,
        }
    }
}
