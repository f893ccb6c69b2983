using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Stops any playing voice line when this object starts.
    /// </summary>
    public class VoiceOverStopper : MonoBehaviour
    {
        void Start()
        {
            VoiceOverPlayer.Stop();
        }
    }
}
