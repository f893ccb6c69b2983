/*
 * Builds a player swap request when player-swap input targets an object that allows it: the first
 * hit's own object must carry a player-swappable component, and the rule chain must accept the
 * pairing of the player with that target.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PlayerSwapInput : ISwapInputProcessor
    {
        public PlayerSwapInput(ISwapable player, RuleChain<PlayerSwapRequest> playerSwapRules)
        {
            this.player = player;
            this.playerSwapRules = playerSwapRules;
        }

        private ISwapable player;
        private RuleChain<PlayerSwapRequest> playerSwapRules;

        public bool InputPresent()
        {
            return PlayerInput.PlayerSwap;
        }

        public bool TryBuildSwapRequest(RaycastHit[] hits, int hitCount, out SwapRequest swapRequest)
        {
            // Preset so every false return leaves the request null.
            swapRequest = null;
            if (TryGetPlayerSwapable(hits, hitCount, out ISwapable swapable, out RaycastHit hit))
            {
                var potentialRequest = new PlayerSwapRequest(player, swapable, hit);
                if (playerSwapRules.IsTargetValid(potentialRequest))
                {
                    swapRequest = potentialRequest;
                    return true;
                }
                // A refused target is logged and no request is returned.
                Debug.Log($"[Player Swap Input] Denied swap '{swapable.DebugName}'.");
            }
            return false;
        }

        private bool TryGetPlayerSwapable(RaycastHit[] hits, int hitCount, out ISwapable swapable, out RaycastHit hit)
        {
            // Unlike object selection, only the hit object itself is searched, not its children.
            if (hitCount > 0 && hits[0].transform.gameObject.TryGetComponent(out ISwapable potentialSwapable) && potentialSwapable.PlayerSwapable)
            {
                hit = hits[0];
                swapable = potentialSwapable;
                return true;
            }
            hit = default;
            swapable = null;
            return false;
        }
    }
}
