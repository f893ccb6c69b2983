/*
 * Base class for screen transitions: AnimateIn covers the screen and AnimateOut uncovers it, each
 * returning a yield instruction that SceneLoader's coroutine waits on, and Identifier is the key
 * TransitionManager matches.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public abstract class Transition : MonoBehaviour
    {
        [SerializeField] private TransitionIdentifier identifier;

        public abstract float Duration { get; }
        public TransitionIdentifier Identifier => identifier;

        public abstract void StopRunning();
        public abstract YieldInstruction AnimateIn();
        public abstract YieldInstruction AnimateOut();
    }
}
