/*
 * Keeps the linked portable object out of the player's hands during a swap. Preparing forces a
 * drop and adds an indefinite pick-up block keyed to this component. The block is removed when the
 * swap is cancelled, or after the base finalize step has completed.
 */
using System.Collections;
using TNRD;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PortableSwapable : Swapable
    {
        [SerializeField]
        private SerializableInterface<IPortableObject> portable;

        public override IEnumerator PrepareSwap()
        {
            portable.Value.ForceDrop();
            portable.Value.AddPickUpBlock(this, PickUpBlock.StandardBlock);

            yield return base.PrepareSwap();
        }

        public override void CancelSwap()
        {
            portable.Value.RemovePickUpBlock(this);

            base.CancelSwap();
        }

        public override IEnumerator FinalizeSwap(Vector3 targetPositionAdaptation)
        {
            yield return base.FinalizeSwap(targetPositionAdaptation);

            // Removed only after the base finalize finishes, so the object cannot be grabbed while
            // the swap is still completing.
            portable.Value.RemovePickUpBlock(this);
        }
    }
}
