/*
 * Selection rule with two checks. It refuses to add a swap-counter bomb whose counter is already
 * 0. It also refuses a requested selection that mixes swap-counter bombs with reswapable objects
 * when any of those bombs is at 1 or below.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Pool;

namespace Prinetix.Swaperoo
{
    public class BombSelectionRules : MonoBehaviour, IRuleProvider<SelectRequest>
    {
        public bool IsTargetValid(SelectRequest request)
        {
            bool containsDetonatingBomb = ContainsDetonatingBomb(request);
            bool validateBombsAndReswapables = ValidateBombsAndReswapables(request);

            return !containsDetonatingBomb && validateBombsAndReswapables;
        }

        private bool ContainsDetonatingBomb(SelectRequest request)
        {
            // A counter of 0 means the bomb's last swap has already set off Detonate.
            return request.SelectionToAdd is SwapCounterBomb bomb && bomb.Counter == 0;
        }
        
        private bool ValidateBombsAndReswapables(SelectRequest request)
        {
            bool isValid = true;
            bool hasReswapables = false;
            // The list is borrowed from a shared pool, and the single exit below returns it.
            var bombs = CollectionPool<List<SwapCounterBomb>, SwapCounterBomb>.Get();
            foreach (ISwapable swapable in request.RequestedSelection)
            {
                if (swapable is SwapCounterBomb bomb)
                {
                    bombs.Add(bomb);
                }

                if (swapable.Reswapable)
                {
                    hasReswapables = true;
                }
            }

            if (bombs.Count > 0 && hasReswapables)
            {
                // A bomb at 1 would reach 0 and detonate on its next swap, so it may not be
                // combined with reswapables.
                if (bombs.Any(b => b.Counter <= 1))
                {
                    isValid = false;
                }
            }
            
            CollectionPool<List<SwapCounterBomb>, SwapCounterBomb>.Release(bombs);
            
            return isValid;
        }
    }
}
