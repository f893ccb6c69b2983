/*
 * Select rule that refuses a swapable while the SwapMediator reports it as part of a swap; in the
 * editor an empty mediator reference is filled by a scene search.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SelectionOfSwapObjectsRule : MonoBehaviour, IRuleProvider<SelectRequest>
    {
        [SerializeField] private SwapMediator swapMediator;

        private void OnValidate()
        {
            if (swapMediator == null)
            {
                swapMediator = FindObjectOfType<SwapMediator>();
            }
        }

        public bool IsTargetValid(SelectRequest request)
        {
            return !swapMediator.IsSwaping(request.SelectionToAdd);
        }
    }
}
