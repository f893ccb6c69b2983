/*
 * Barrier that can refuse selecting, deselecting and swapping objects across it. After level load
 * it registers in three rule sets and removes itself when destroyed. A request passes unless the
 * barrier is enabled and the target is inside the volume. In that case the request's ray hit point
 * must lie on the same side as the object.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SwapBarrier : Barrier,
        IRuleProvider<SelectRequest>, IRuleProvider<DeselectRequest>, IRuleProvider<PlayerSwapRequest>
    {
        public override void OnLevelLoaded(LevelLoadedArgs args)
        {
            base.OnLevelLoaded(args);

            selectionMediator.SelectionRules.AddRule(this);
            selectionMediator.DeselectionRules.AddRule(this);
            playerSwapRules.RuleSet.AddRule(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // These fields are set only by OnLevelLoaded, so they are null if it never ran.
            if (selectionMediator != null)
            {
                selectionMediator.SelectionRules.RemoveRule(this);
                selectionMediator.DeselectionRules.RemoveRule(this);
            }

            if (playerSwapRules != null)
            {
                playerSwapRules.RuleSet.RemoveRule(this);
            }
        }

        public bool IsTargetValid(SelectRequest request)
        {
            return ValidateRequest(request.SelectionToAdd, request.SelectSource);
        }

        public bool IsTargetValid(DeselectRequest request)
        {
            return ValidateRequest(request.SelectionToRemove, request.DeselectSource);
        }

        public bool IsTargetValid(PlayerSwapRequest request)
        {
            // A player swap is refused whenever the player is recorded inside. This check comes
            // before the enabled-state test.
            if (playerContact)
            {
                return false;
            }

            return ValidateRequest(request.ObjectToSwap, request.SelectSource);
        }

        bool ValidateRequest(ISwapable swapable, RaycastHit raycastHit)
        {
            // Objects outside the volume, or any object while the barrier is disabled, are never
            // blocked.
            if (!EnabledState || !swapableContacts.Contains(swapable))
            {
                return true;
            }

            return CheckVolumeRule(swapable.GetObjectPosition(), raycastHit.point);
        }
    }
}
