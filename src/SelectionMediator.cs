/*
 * Keeps a private ordered list of selected swapables and changes it through a few paths. TrySelect
 * and TryDeselect build a request, run it through the matching rule chain that Initialize fills
 * from child components, and only if it passes update the list, call the swapable's own select or
 * deselect and raise an event with the affected swapables. ForceDeselect and ForceDeselectAll skip
 * the rules, and Update drops swapables that report themselves invalid, raising the deselected
 * event for each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Pool;

namespace Prinetix.Swaperoo
{
    public class SelectionMediator : MonoBehaviour
    {
        /// <summary>
        /// Both events receive the affected swapables; single-target paths pass a one-element
        /// array.
        /// </summary>
        public event Action<IEnumerable<ISwapable>> SwapableSelected;
        public event Action<IEnumerable<ISwapable>> SwapableDeselected;

        public readonly RuleChain<SelectRequest> SelectionRules = new RuleChain<SelectRequest>();
        public readonly RuleChain<DeselectRequest> DeselectionRules = new RuleChain<DeselectRequest>();

        /// <summary>
        /// Denials and selection changes are logged only while this is true.
        /// </summary>
        public bool EnableLogging = true;

        /// <summary>
        /// Kept in insertion order; GetFromCurrentSelection copies from the front.
        /// </summary>
        private readonly List<ISwapable> currentSelection = new List<ISwapable>();
        private const string logPrefix = "[Selection] ";

        public bool IsSelected(ISwapable target)
        {
            return currentSelection.Contains(target);
        }

        public int SelectionCount => currentSelection.Count;

        public IEnumerable<ISwapable> CurrentSelection => currentSelection.AsEnumerable();

        private void Update()
        {
            for (int i = 0; i < currentSelection.Count; i++)
            {
                var swapable = currentSelection[i];

                // Invalid swapables are removed without calling their deselect methods, but
                // listeners still get the deselected event.
                if (!swapable.IsValid())
                {
                    // Stepping i back checks the element moved into slot i in the same frame.
                    currentSelection.RemoveAt(i--);
                    SwapableDeselected?.Invoke(new ISwapable[] { swapable });
                }
            }
        }

        /// <summary>
        /// Must run before the first TrySelect or TryDeselect for rules to apply; until then both
        /// chains pass everything. A second call throws, because AddRules rejects providers already
        /// in a chain. A component implementing both interfaces, like SelectionDelayRule, joins
        /// both chains.
        /// </summary>
        public void Initialize()
        {
            var selectionRules = GetComponentsInChildren<IRuleProvider<SelectRequest>>();
            SelectionRules.AddRules(selectionRules);

            var deselectionRules = GetComponentsInChildren<IRuleProvider<DeselectRequest>>();
            DeselectionRules.AddRules(deselectionRules);
        }

        public bool TrySelect(ISwapable target, RaycastHit selectSource = default)
        {
            if (target is null)
            {
                throw new ArgumentNullException(nameof(target), "Selection target mustn't be null.");
            }

            var success = false;
            // The rules run even for an already-selected target, since the request is built and
            // checked before IsSelected.
            var selectRequest = new SelectRequest(currentSelection, target, selectSource);
            var rulesPass = SelectionRules.IsTargetValid(selectRequest);

            // An already-selected target is denied even when every rule passes, so a swapable is
            // in the list at most once.
            if (!IsSelected(target) && rulesPass)
            {
                // The list changes before the event fires, so handlers already see the target as
                // selected.
                Select(selectRequest);
                SwapableSelected?.Invoke(new ISwapable[] { target });
                success = true;
            }
            else
            {
                Log("Denied select '" + target.DebugName + "'.");
            }

            return success;
        }

        public bool TryDeselect(ISwapable target, RaycastHit deselectSource)
        {
            if (target is null)
            {
                throw new ArgumentNullException(nameof(target), "Deselection target mustn't be null.");
            }

            var success = false;
            var deselectRequest = new DeselectRequest(target, deselectSource);
            var rulesPass = DeselectionRules.IsTargetValid(deselectRequest);

            // A target that is not selected is denied and logged, and no event fires.
            if (IsSelected(target) && rulesPass)
            {
                DeselectByRaycast(target, deselectSource);
                SwapableDeselected?.Invoke(new ISwapable[] { target });
                success = true;
            }
            else
            {
                Log("Denied deselect '" + target.DebugName + "'.");
            }

            return success;
        }

        /// <summary>
        /// Skips the rule chain and uses DeselectBySystem; an unselected target is ignored with no
        /// event and no log.
        /// </summary>
        public void ForceDeselect(ISwapable target)
        {
            if (target is null)
            {
                throw new ArgumentNullException(nameof(target), "Deselection target mustn't be null.");
            }

            if (IsSelected(target))
            {
                DeselectBySystem(target);
                SwapableDeselected?.Invoke(new ISwapable[] { target });
            }
        }

        public void ForceDeselectAll()
        {
            // An empty selection returns without raising an event.
            if (currentSelection.Count == 0)
            {
                return;
            }

            // DeselectBySystem removes from currentSelection, so iterating a pooled copy avoids
            // changing the list while enumerating it.
            var swapablesBuffer = CollectionPool<List<ISwapable>, ISwapable>.Get();
            swapablesBuffer.AddRange(currentSelection);

            foreach (var swapable in swapablesBuffer)
            {
                DeselectBySystem(swapable);
            }

            // Listeners get the pooled buffer itself, which is released right after the call, so
            // they must not keep the sequence.
            SwapableDeselected?.Invoke(swapablesBuffer);
            CollectionPool<List<ISwapable>, ISwapable>.Release(swapablesBuffer);
        }

        /// <summary>
        /// Fills the caller's array with the first Length selected swapables, e.g. three selected
        /// and a two-slot buffer gives items 0 and 1. A buffer longer than the selection logs an
        /// error and leaves the buffer unchanged.
        /// </summary>
        public void GetFromCurrentSelection(ISwapable[] selectionBuffer)
        {
            if (selectionBuffer.Length <= currentSelection.Count)
            {
                for (int i = 0; i < selectionBuffer.Length; i++)
                {
                    selectionBuffer[i] = currentSelection[i];
                }
            }
            else
            {
                Debug.LogError("[Selection] Requesting more objects than in the selection is not allowed. Check the selection count.", this);
            }
        }

        /// <summary>
        /// Raises no event itself; TrySelect invokes SwapableSelected after this returns.
        /// </summary>
        private void Select(SelectRequest request)
        {
            var target = request.SelectionToAdd;
            currentSelection.Add(target);
            target.SelectByRaycast(request.SelectSource);
            Log("Select '" + target.DebugName + "'");
        }

        private void DeselectByRaycast(ISwapable target, RaycastHit deselectSource)
        {
            currentSelection.Remove(target);
            target.DeselectByRaycast(deselectSource);
            Log("Deselect '" + target.DebugName + "'");
        }

        /// <summary>
        /// Deselect path without a raycast, used by the forced deselections.
        /// </summary>
        private void DeselectBySystem(ISwapable target)
        {
            currentSelection.Remove(target);
            target.DeselectBySystem();
            Log("Deselect '" + target.DebugName + "'");
        }

        private void Log(string message)
        {
            if (EnableLogging)
            {
                Debug.Log(logPrefix + message, this);
            }
        }
    }
}
