/*
 * Runs one swap between two swapables as coroutines on a supplied MonoBehaviour and tracks its
 * state from Default through Running to Finished or Canceled. The sequence has three phases,
 * prepare, execute and finalize, starting both swapables' coroutines of a phase together and
 * waiting for both before the next phase. Between prepare and execute it works out where each
 * object should land from the other's position and both swap offsets. CancelSwap stops the
 * sequence and any phase coroutines and tells each still-valid swapable to cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class Swap
    {
        /// <summary>
        /// Transitions go one way: Default to Running, then Running to Finished or Canceled, so an
        /// instance cannot be started twice.
        /// </summary>
        public enum State
        {
            Default,
            Running,
            Finished,
            Canceled
        }

        public State CurrentState { get; private set; }
        /// <summary>
        /// Stored for callers; the swap sequence here never reads it.
        /// </summary>
        public readonly bool TriggersReswap;

        /// <summary>
        /// Starts every coroutine of this swap; StopCoroutine has to be called on the same
        /// MonoBehaviour that started them.
        /// </summary>
        private readonly MonoBehaviour coroutineRunner;
        private readonly ISwapable swapableA;
        private readonly ISwapable swapableB;
        /// <summary>
        /// Handles kept so CancelSwap can stop whatever phase is running; all three are cleared on
        /// finish or cancel.
        /// </summary>
        private Coroutine swapSequence;
        private Coroutine swapableABehaviour;
        private Coroutine swapableBBehaviour;

        public Swap(ISwapable swapableA, ISwapable swapableB, bool triggersReswap, MonoBehaviour coroutineRunner)
        {
            this.swapableA = swapableA;
            this.swapableB = swapableB;
            this.coroutineRunner = coroutineRunner;

            TriggersReswap = triggersReswap;
        }

        /// <summary>
        /// The reswap pairs the same two swapables, with the given delay in seconds as its
        /// countdown.
        /// </summary>
        public ReswapRequest CreateReswapRequest(float reswapTime)
        {
            return new ReswapRequest(swapableA, swapableB, reswapTime);
        }

        public void StartSwapSequence()
        {
            if (CurrentState == State.Default)
            {
                CurrentState = State.Running;
                // State is set before Run because StartCoroutine runs the sequence's first step
                // immediately.
                swapSequence = Run(SwapSequence());
            }
            else
            {
                throw new Exception($"A swap can only be started when it's in {State.Default}." +
                    $" It's currently {CurrentState}.");
            }
        }

        public void CancelSwap()
        {
            if (CurrentState == State.Running)
            {
                // The null checks skip handles never set or already cleared.
                if (swapSequence != null) Stop(swapSequence);
                if (swapableABehaviour != null) Stop(swapableABehaviour);
                if (swapableBBehaviour != null) Stop(swapableBBehaviour);

                // Only swapables that are still valid are told to cancel.
                if (swapableA.IsValid()) swapableA.CancelSwap();
                if (swapableB.IsValid()) swapableB.CancelSwap();

                ResetCoroutineVariables();
                CurrentState = State.Canceled;
            }
            else
            {
                throw new Exception($"A swap can only be canceled when it's {State.Running}." +
                    $"It's currently {CurrentState}.");
            }
        }

        /// <summary>
        /// A request conflicts when it contains either swapable of this swap.
        /// </summary>
        public bool ConflictsWith(SwapRequest requestToCheck)
        {
            return requestToCheck.ContainsSwapable(swapableA) || requestToCheck.ContainsSwapable(swapableB);
        }

        public bool InvolvesSwapable(ISwapable swapableToCheck)
        {
            return swapableA == swapableToCheck || swapableB == swapableToCheck;
        }

        public bool ReferencesValid()
        {
            return swapableA.IsValid() && swapableB.IsValid();
        }

        private IEnumerator SwapSequence()
        {
            swapableABehaviour = Run(swapableA.PrepareSwap());
            swapableBBehaviour = Run(swapableB.PrepareSwap());

            // Both coroutines already run in parallel; yielding A's handle then B's waits until
            // both have finished, whichever ends first.
            yield return swapableABehaviour;
            yield return swapableBBehaviour;

            // Offsets and positions are read only after both prepare coroutines have ended.
            var swapableAOffset = swapableA.GetSwapOffset();
            var swapableBOffset = swapableB.GetSwapOffset();
            // Example: offsets A=(0,1,0) and B=(0,0.5,0) give adaptations A=(0,0.5,0) and
            // B=(0,-0.5,0); with B at (5,0,0), A is sent to (5,-0.5,0).
            var swapableAAdaptation = swapableAOffset - swapableBOffset;
            var swapableBAdaptation = swapableBOffset - swapableAOffset;
            var swapableBAdaptedPosition = swapableB.GetObjectPosition() + swapableBAdaptation;
            var swapableAAdaptedPosition = swapableA.GetObjectPosition() + swapableAAdaptation;

            swapableABehaviour = Run(swapableA.ExecuteSwap(swapableBAdaptedPosition));
            swapableBBehaviour = Run(swapableB.ExecuteSwap(swapableAAdaptedPosition));

            yield return swapableABehaviour;
            yield return swapableBBehaviour;

            // Each swapable finalizes with its own adaptation vector.
            swapableABehaviour = Run(swapableA.FinalizeSwap(swapableAAdaptation));
            swapableBBehaviour = Run(swapableB.FinalizeSwap(swapableBAdaptation));

            yield return swapableABehaviour;
            yield return swapableBBehaviour;

            // Finished is reached only when all three phases end without a cancel.
            ResetCoroutineVariables();
            CurrentState = State.Finished;
        }

        private void ResetCoroutineVariables()
        {
            swapSequence = null;
            swapableABehaviour = null;
            swapableBBehaviour = null;
        }

        private Coroutine Run(IEnumerator routine)
        {
            return coroutineRunner.StartCoroutine(routine);
        }

        private void Stop(Coroutine routine)
        {
            coroutineRunner.StopCoroutine(routine);
        }
    }
}
