/*
 * Posts the sound event on this object one frame after the event starts, then finishes.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class LevelEvent_SoundEvent : LevelEvent
    {
        [SerializeField] AK.Wwise.Event soundEvent;

        protected override IEnumerator Execute()
        {
            yield return base.Execute();
            soundEvent.Post(gameObject);
        }
    }
}
