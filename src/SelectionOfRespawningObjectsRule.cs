/*
 * Select rule that refuses any swapable whose Respawning flag is set.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SelectionOfRespawningObjectsRule : MonoBehaviour, IRuleProvider<SelectRequest>
    {
        public bool IsTargetValid(SelectRequest request)
        {
            return !request.SelectionToAdd.Respawning;
        }
    }
}
