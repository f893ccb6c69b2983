/*
 * Gathers the Transition components on this object and its children in Start and serves them to
 * SceneLoader. A lookup returns the first transition whose identifier matches, or
 * DefaultTransition otherwise, and StopRunningTransition stops every gathered transition. Both
 * static methods need the singleton instance and need its Start to have run.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class TransitionManager : MonoSingleton<TransitionManager>
    {
        [SerializeField] private Transition DefaultTransition;
        private Transition[] transitions;

        private void Start()
        {
            // By default GetComponentsInChildren skips inactive objects, so transitions on
            // inactive children are never found.
            transitions = GetComponentsInChildren<Transition>();
        }

        public static void StopRunningTransition()
        {
            foreach (Transition transition in instance.transitions)
            {
                transition.StopRunning();
            }
        }

        public static Transition GetTransitionFromIdentifier(TransitionIdentifier identifier)
        {
            foreach (Transition transition in instance.transitions)
            {
                if (transition.Identifier == identifier)
                    return transition;
            }

            return instance.DefaultTransition;
        }
    }
}
