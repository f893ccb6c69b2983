/*
 * Contract for a tutorial step's player action: start listening, poll whether it happened, stop
 * listening.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public abstract class TutorialAction : MonoBehaviour
    {
        public abstract bool WasPerformed();
        public abstract void StartListenForAction();
        public abstract void StopListenForAction();
    }
}
