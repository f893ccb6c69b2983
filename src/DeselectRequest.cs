/*
 * Bundles the swapable to drop from the selection with the raycast hit behind the request, so
 * deselection rules can judge both together.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class DeselectRequest
    {
        public readonly ISwapable SelectionToRemove;
        public readonly RaycastHit DeselectSource;

        public DeselectRequest(ISwapable selectionToRemove, RaycastHit deselectSource)
        {
            this.SelectionToRemove = selectionToRemove;
            this.DeselectSource = deselectSource;
        }
    }
}
