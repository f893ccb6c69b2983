/*
 * Describes a proposed selection: the swapable to add, the hit that chose it, and the whole
 * selection as it would be afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SelectRequest
    {
        public readonly ISwapable SelectionToAdd;
        public readonly IEnumerable<ISwapable> RequestedSelection;
        public readonly RaycastHit SelectSource;

        public SelectRequest(IEnumerable<ISwapable> currentSelection, ISwapable newSelection, RaycastHit selectSource)
        {
            SelectSource = selectSource;
            SelectionToAdd = newSelection;
            // Concat is deferred, so RequestedSelection reflects the passed collection as it is
            // when enumerated, not when the request was built.
            RequestedSelection = currentSelection.Concat(new[] { newSelection });
        }
    }
}
