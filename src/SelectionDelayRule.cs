/*
 * Select and deselect rule that imposes a cool-down on each swapable after its selection state
 * changes. It listens to the SelectionMediator's selected and deselected events, adds a countdown
 * per affected swapable, advances all countdowns each frame, and rejects either kind of request
 * for a swapable while any countdown for it is running. One timer list serves both directions, so
 * a running timer blocks both selecting and deselecting that swapable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SelectionDelayRule : MonoBehaviour, IRuleProvider<DeselectRequest>, IRuleProvider<SelectRequest>
    {
        [SerializeField] private SelectionMediator selectionMediator;
        [Tooltip("Delay (in seconds) before objects can be selected after a deselection.")] [SerializeField] private float delayBeforeSelect;
        [Tooltip("Delay (in seconds) before objects can be deselected after a selection.")] 
        [SerializeField] private float delayBeforeDeselect;

        /// <summary>
        /// May hold several timers for one swapable; it stays blocked until the last of them ends.
        /// </summary>
        private readonly List<DelayTimer> timers = new List<DelayTimer>();

        private void Awake()
        {
            // Subscribes in Awake, so selectionMediator has to be assigned in the inspector before
            // this object wakes.
            selectionMediator.SwapableSelected += OnSwapableSelected;
            selectionMediator.SwapableDeselected += OnSwapableDeselected;
        }

        private void OnDestroy()
        {
            selectionMediator.SwapableSelected -= OnSwapableSelected;
            selectionMediator.SwapableDeselected -= OnSwapableDeselected;
        }

        private void Update()
        {
            UpdateTimers(timers, Time.deltaTime);
        }

        public bool IsTargetValid(DeselectRequest request)
        {
            return !TimerRunning(request.SelectionToRemove);
        }

        public bool IsTargetValid(SelectRequest request)
        {
            return !TimerRunning(request.SelectionToAdd);
        }

        private bool TimerRunning(ISwapable swapable)
        {
            // Matches by reference equality on the interface, so the timer blocks only that exact
            // instance.
            return timers.Exists(t => t.Swapable == swapable);
        }

        private void OnSwapableSelected(IEnumerable<ISwapable> selectedSwapables)
        {
            foreach (var swapable in selectedSwapables)
            {
                timers.Add(new DelayTimer(swapable, delayBeforeDeselect));
            }
        }

        private void OnSwapableDeselected(IEnumerable<ISwapable> deselectedSwapables)
        {
            foreach (var swapable in deselectedSwapables)
            {
                timers.Add(new DelayTimer(swapable, delayBeforeSelect));
            }
        }

        private static void UpdateTimers(List<DelayTimer> timers, float elapsedTime)
        {
            // Iterates backwards so RemoveAt does not shift entries still to be visited.
            for (int i = timers.Count - 1; i >= 0; i--)
            {
                var timer = timers[i];
                timer.Reduce(elapsedTime);

                // Entries whose swapable is null are dropped too. Example: a 0.25 s timer with 0.1
                // s frames goes 0.15, 0.05, -0.05 and is removed on the third frame.
                if (timer.Swapable == null || timer.IsFinished())
                {
                    timers.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Countdown tied to one swapable; the value may go below zero, and IsFinished treats zero
        /// or less as done.
        /// </summary>
        private class DelayTimer
        {
            public ISwapable Swapable { get; }

            private float timer;

            public DelayTimer(ISwapable swapable, float timer)
            {
                Swapable = swapable;
                this.timer = timer;
            }

            public void Reduce(float deltaTime)
            {
                timer -= deltaTime;
            }

            public bool IsFinished()
            {
                return timer <= 0f;
            }
        }
    }
}
