/*
 * Holds the rule chain for player swap requests and adds itself to it on Awake, rejecting any
 * request whose target is already part of a running swap in the SwapMediator.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PlayerSwapRules : MonoBehaviour, IRuleProvider<PlayerSwapRequest>
    {
        public readonly RuleChain<PlayerSwapRequest> RuleSet = new RuleChain<PlayerSwapRequest>();

        [SerializeField] private SwapMediator swapMediator;

        private void Awake()
        {
            RuleSet.AddRule(this);
        }

        private void OnValidate()
        {
            if (swapMediator == null)
            {
                // In the editor, fills an empty reference with a SwapMediator found in the loaded
                // scenes.
                swapMediator = FindObjectOfType<SwapMediator>();
            }
        }

        public bool IsTargetValid(PlayerSwapRequest request)
        {
            return !swapMediator.IsSwaping(request.ObjectToSwap);
        }
    }
}
