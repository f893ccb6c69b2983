/*
 * Swap request for a delayed swap back of two swapables: its countdown must reach zero before the
 * request is ready to start, and it does not trigger another reswap itself.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class ReswapRequest : SwapRequest
    {
        public float ReswapTimer { get; private set; }

        public ReswapRequest(ISwapable swapableA, ISwapable swapableB, float timer) 
            : base(swapableA, swapableB, null, null)
        {
            ReswapTimer = timer;
        }

        public bool TimerFinished() => ReswapTimer <= 0;

        public void AdvanceTimer(float elapsedTime)
        {
            // Clamped at zero, e.g. 0.3 s left minus a 0.5 s frame gives 0, not -0.2.
            ReswapTimer = Mathf.Max(0, ReswapTimer - elapsedTime);
        }

        public override bool ReadyToStart()
        {
            return base.ReadyToStart() && TimerFinished();
        }

        protected override bool TriggersReswap()
        {
            return false;
        }
    }
}
