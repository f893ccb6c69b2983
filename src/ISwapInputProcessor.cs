/*
 * Swap input processing: checks whether input is present and tries to build a SwapRequest from
 * raycast hits.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Prinetix.Swaperoo
{
    public interface ISwapInputProcessor
    {
        bool InputPresent();
        bool TryBuildSwapRequest(RaycastHit[] hits, int hitCount, out SwapRequest swapRequest);
    }
}
