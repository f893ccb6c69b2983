/*
 * Pairs two swappables with optional callbacks for when the request is executed or canceled,
 * checks that the pair is still usable, and creates the Swap that performs it.
 */
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SwapRequest
    {
        /// <summary>
        /// Reads indices 0 and 1, so an array shorter than two throws before the body runs; extra
        /// entries only trigger a warning.
        /// </summary>
        public SwapRequest(ISwapable[] swapables, Action<SwapRequest> onRequestExecuted = null, Action<SwapRequest> onRequestCanceled = null) : this(swapables[0], swapables[1], onRequestExecuted, onRequestCanceled)
        {
            if (swapables.Length > 2)
            {
                Debug.LogWarning("[Swap Request] Only the first two swapables are used for the request.");
            }
        }

        public SwapRequest(ISwapable swapableA, ISwapable swapableB, Action<SwapRequest> onRequestExecuted = null, Action<SwapRequest> onRequestCanceled = null)
        {
            this.swapableA = swapableA;
            this.swapableB = swapableB;
            this.onRequestExecuted = onRequestExecuted;
            this.onRequestCanceled = onRequestCanceled;
        }

        protected readonly ISwapable swapableA;
        protected readonly ISwapable swapableB;

        private Action<SwapRequest> onRequestExecuted;
        private Action<SwapRequest> onRequestCanceled;

        public Swap ExecuteRequest(MonoBehaviour coroutineRunner)
        {
            // The executed callback runs before the Swap object exists.
            onRequestExecuted?.Invoke(this);

            return new Swap(swapableA, swapableB, TriggersReswap(), coroutineRunner);
        }

        public void CancelRequest()
        {
            onRequestCanceled?.Invoke(this);
        }

        /// <summary>
        /// Base requests may start immediately; subclasses can override this to hold a request in
        /// the queue.
        /// </summary>
        public virtual bool ReadyToStart() => true;

        public bool IsValid()
        {
            // Fails when either object is destroyed or when both sides are the same object.
            return swapableA.IsValid() 
                && swapableB.IsValid()
                && swapableA != swapableB;
        }

        public bool ContainsSwapable(ISwapable swapable)
        {
            return swapableA == swapable || swapableB == swapable;
        }

        /// <summary>
        /// A reswap follows when either side is marked reswappable.
        /// </summary>
        protected virtual bool TriggersReswap() => swapableA.Reswapable || swapableB.Reswapable;

        public override string ToString()
        {
            return $"'{swapableA.DebugName}' <-> '{swapableB.DebugName}'";
        }
    }
}
