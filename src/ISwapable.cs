/*
 * Defines the contract the swap system drives on swappable objects: selection by raycast or by the
 * system, a prepare, execute and finalize sequence of coroutines, and cancellation, plus the
 * argument object passed to selection listeners.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public interface ISwapable
    {
        public string DebugName { get; }
        public bool Reswapable { get; }
        public bool PlayerSwapable { get; }
        public bool Respawning { get; }
        public Vector3 GetObjectPosition();
        public Vector3 GetSwapOffset();
        public IEnumerator PrepareSwap();
        public IEnumerator ExecuteSwap(Vector3 targetPosition);
        public IEnumerator FinalizeSwap(Vector3 targetPositionAdaptation);
        public void CancelSwap();
        public void SelectByRaycast(RaycastHit selectSource);
        public void DeselectByRaycast(RaycastHit deselectSource);
        public void DeselectBySystem();

        /// <summary>
        /// Uses Unity's overloaded null check, so a destroyed object, or an implementer that is not
        /// a UnityEngine.Object, reports invalid.
        /// </summary>
        public bool IsValid() => (this as Object) != null;
    }

    public class SwapableSelectionArgs
    {
        public SwapableBase Caller;
        public RaycastHit? Hit;
        public bool TriggeredBySystem = false;
    }
}
