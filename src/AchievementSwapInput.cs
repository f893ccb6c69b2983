/*
 * Swap input processor that never yields a swap request. When the first raycast hit has a
 * ToblasEye, it plays that object's hit animation and unlocks the assigned achievement.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class AchievementSwapInput : ISwapInputProcessor
    {
        readonly AchievementAsset achievement;

        public AchievementSwapInput(AchievementAsset achievement)
        {
            this.achievement = achievement;
        }

        public bool InputPresent()
        {
            return PlayerInput.ObjectSwap;
        }

        public bool TryBuildSwapRequest(RaycastHit[] hits, int hitCount, out SwapRequest swapRequest)
        {
            swapRequest = null;

            // Only hits[0] is examined. The hitCount test guards the array read when nothing was
            // hit.
            ToblasEye toblasEye = hitCount > 0 ? hits[0].collider.GetComponent<ToblasEye>() : null;
            if (hitCount > 0 && toblasEye != null)
            {
                toblasEye.PlayHitAnimation();
                achievement.Trigger();
            }

            // Always false, even after the achievement fires, so the caller never receives a swap
            // from this processor.
            return false;
        }
    }
}
