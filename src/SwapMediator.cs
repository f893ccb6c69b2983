/*
 * Queues swap requests, starts them as running swaps once they are ready and free of conflicts,
 * and turns finished swaps into delayed reswap requests. Each frame, Update cancels swaps that
 * fail their reference check, retires finished swaps and queues their reswaps, and discards
 * invalid requests through their cancel callback. It then advances reswap timers and starts
 * ordinary requests before reswaps. Swaps are started with this component as their coroutine
 * runner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;

namespace Prinetix.Swaperoo
{
    public class SwapMediator : MonoBehaviour
    {
        #region Settings

        public bool EnableLogging = true;
        /// <summary>
        /// Passed to each reswap request created from a finished swap.
        /// </summary>
        [SerializeField, Tooltip("Time in seconds after which a reswap is triggered.")]
        private float reswapTime = 10;

        #endregion

        #region Properties

        private readonly List<ReswapRequest> reswapRequests = new List<ReswapRequest>();
        private readonly List<SwapRequest> swapRequests = new List<SwapRequest>();
        private readonly List<Swap> runningSwaps = new List<Swap>();
        private const string logPrefix = "[Swap] ";

        #endregion

        public event System.Action ValidSwapRequested;

        #region Event Functions

        private void Update()
        {
            // Swaps that fail the reference check are dropped first, so they are neither treated
            // as finished nor counted as conflicts below.
            CancelInvalidSwaps(runningSwaps);
            var finishedSwaps = CollectionPool<List<Swap>, Swap>.Get();
            FindFinishedSwaps(runningSwaps, finishedSwaps);
            runningSwaps.Remove(finishedSwaps);
            // Reswaps are created from the pooled finished list before that list is released back
            // to the pool.
            CollectReswapRequests(reswapRequests, finishedSwaps, reswapTime);
            CollectionPool<List<Swap>, Swap>.Release(finishedSwaps);

            RemoveInvalidRequests(swapRequests);
            RemoveInvalidRequests(reswapRequests);
            // Timers advance by the frame time before readiness is checked below.
            AdvanceReswapTimer(reswapRequests, Time.deltaTime);
            // Ordinary requests start first; each started swap joins runningSwaps, so a reswap
            // that ConflictsWith reports as clashing with it stays queued.
            StartSwaps(swapRequests, runningSwaps);
            StartSwaps(reswapRequests, runningSwaps);
        }

        #endregion

        #region Features

        public void RequestSwap(SwapRequest request)
        {
            // Invalid requests never enter the queue; their cancel callback runs at once.
            if (request.IsValid())
            {
                Log($"Queue swap: {request}");
                swapRequests.Add(request);
                // Raised only after the request is queued.
                ValidSwapRequested?.Invoke();
            }
            else
            {
                request.CancelRequest();
                Log("Ignored invalid request.");
            }
        }


        public bool IsSwaping(ISwapable swapable)
        {
            bool isSwapping = false;

            foreach (var swap in runningSwaps)
            {
                if (swap.InvolvesSwapable(swapable))
                {
                    isSwapping = true;
                    break;
                }
            }
            return isSwapping;
        }

        private void CancelInvalidSwaps(List<Swap> swaps)
        {
            // Iterates backwards so RemoveAt does not shift entries still to be visited.
            for (var i = swaps.Count - 1; i >= 0; i--)
            {
                var swap = swaps[i];

                if (!swap.ReferencesValid())
                {
                    Log("Cancel invalid swap.");
                    swap.CancelSwap();
                    swaps.RemoveAt(i);
                }
            }
        }

        private static void FindFinishedSwaps(List<Swap> swaps, List<Swap> finishedSwaps)
        {
            foreach (var swap in swaps)
            {
                if (swap.CurrentState == Swap.State.Finished)
                {
                    finishedSwaps.Add(swap);
                }
            }
        }

        /// <summary>
        /// Cancels and removes requests whose objects were destroyed or that pair an object with
        /// itself, as SwapRequest.IsValid decides.
        /// </summary>
        private void RemoveInvalidRequests<T>(List<T> requests) where T : SwapRequest
        {
            for (var i = requests.Count - 1; i >= 0; i--)
            {
                var request = requests[i];
                if (!request.IsValid())
                {
                    Log("Cancel invalid request.");
                    request.CancelRequest();
                    requests.RemoveAt(i);
                }
            }
        }

        private void StartSwaps<T>(List<T> requests, List<Swap> runningSwaps) where T : SwapRequest
        {
            var startedRequests = CollectionPool<List<T>, T>.Get();

            // A request started earlier in this loop is already in runningSwaps, so a later
            // request conflicting with it waits for a later frame.
            for (var i = 0; i < requests.Count; i++)
            {
                var startRequest = requests[i];
                var hasConflict = ConflictsWithSwaps(runningSwaps, startRequest);

                if (startRequest.ReadyToStart() && !hasConflict)
                {
                    startedRequests.Add(startRequest);
                    runningSwaps.Add(StartSwap(startRequest));
                }
            }

            // Started requests are removed after the loop, so indexing over the list stays stable
            // while swaps are added.
            requests.Remove(startedRequests);
            CollectionPool<List<T>, T>.Release(startedRequests);
        }

        private static bool ConflictsWithSwaps<T>(List<Swap> runningSwaps, T request) where T : SwapRequest
        {
            bool hasConflict = false;
            for (int i = 0; i < runningSwaps.Count; i++)
            {
                var swap = runningSwaps[i];
                if (swap.ConflictsWith(request))
                {
                    hasConflict = true;
                    break;
                }
            }

            return hasConflict;
        }

        private void CollectReswapRequests(List<ReswapRequest> requests, List<Swap> finishedSwaps, float reswapTime)
        {
            foreach (var swap in finishedSwaps)
            {
                if (swap.TriggersReswap)
                {
                    var request = swap.CreateReswapRequest(reswapTime);
                    Log($"Queue reswap: {request}");
                    requests.Add(request);
                }
            }
        }

        private static void AdvanceReswapTimer(List<ReswapRequest> requests, float elapsedTime)
        {
            foreach (ReswapRequest reswapRequest in requests)
            {
                reswapRequest.AdvanceTimer(elapsedTime);
            }
        }

        private Swap StartSwap(SwapRequest swapRequest)
        {
            Log($"Starting: {swapRequest}");
            // ExecuteRequest fires the request's executed callback and builds the Swap, which uses
            // this component to run its coroutines.
            var swap = swapRequest.ExecuteRequest(this);
            swap.StartSwapSequence();
            return swap;
        }

        private void Log(string message)
        {
            if (EnableLogging)
            {
                // Passes this component as context so the console entry links to it.
                Debug.Log(logPrefix + message, this);
            }
        }

        #endregion
    }
}
