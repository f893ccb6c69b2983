/*
 * Swap request pairing the player with a target and the raycast hit that selected it; the two
 * trailing base arguments are passed as null.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class PlayerSwapRequest : SwapRequest
    {
        public readonly RaycastHit SelectSource;
        public ISwapable ObjectToSwap => swapableB;

        public PlayerSwapRequest(ISwapable player, ISwapable swapTarget, RaycastHit selectSource) 
            : base(player, swapTarget, null, null)
        {
            SelectSource = selectSource;
        }
    }
}
