using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Forwards an ambient sound switch to the ambient sound manager.
    /// </summary>
    public class LevelEvent_AmbientSoundSwitch : LevelEvent
    {
        [SerializeField] AK.Wwise.Switch ambientSoundSwitch;

        protected override IEnumerator Execute()
        {
            // Passes the switch to AmbientSoundManager and finishes after one frame.
            AmbientSoundManager.SetSwitch(ambientSoundSwitch);
            yield return null;
        }
    }
}
