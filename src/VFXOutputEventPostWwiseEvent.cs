/*
 * Posts a Wwise event on this object for each output event of the visual effect, ignoring its
 * attributes; disabled in edit mode.
 */
using AK.Wwise;
using UnityEngine;
using UnityEngine.VFX;
using UnityEngine.VFX.Utility;

namespace Prinetix.Swaperoo
{
    public class VFXOutputEventPostWwiseEvent : VFXOutputEventAbstractHandler
    {
        [SerializeField] Event soundEvent;


        public override bool canExecuteInEditor => false;


        public override void OnVFXOutputEvent(VFXEventAttribute eventAttribute)
        {
            soundEvent.Post(gameObject);
        }
    }
}
