/*
 * Tutorial action completed once the scene's SwapMediator raises ValidSwapRequested while
 * subscribed.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class TutorialSwapPerformedAction : TutorialAction
    {
        private bool swapPerformed;
        private SwapMediator swapMediator;

        public override bool WasPerformed()
        {
            return swapPerformed;
        }

        public override void StartListenForAction()
        {
            // The mediator is looked up in the scene each time listening starts instead of being
            // assigned in the inspector.
            swapMediator = FindObjectOfType<SwapMediator>();
            swapMediator.ValidSwapRequested += OnValidSwapRequested;
        }

        public override void StopListenForAction()
        {
            // The null check lets StopListenForAction run before any start without throwing.
            if (swapMediator != null)
            {
                swapMediator.ValidSwapRequested -= OnValidSwapRequested;
            }
        }

        private void OnValidSwapRequested()
        {
            swapPerformed = true;
        }
    }
}
