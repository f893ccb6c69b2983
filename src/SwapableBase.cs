/*
 * Provides the shared swap and selection behaviour for swappable MonoBehaviours. The base swap
 * phases only set the Swapping flag or teleport the object through the subclass's
 * SetObjectPosition, each waiting one frame. Selection calls run a virtual hook and then notify
 * every matching listener component on this object and its children, inactive ones included.
 */
using System.Collections;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public abstract class SwapableBase : MonoBehaviour, ISwapable
    {
        public abstract bool Reswapable { get; }
        public abstract bool PlayerSwapable { get; }
        public abstract bool Respawning { get; }

        private bool _swapping;
        public bool Swapping
        {
            get => _swapping;
            // Raises SwappingChanged on every assignment, even when the value is unchanged.
            private set
            {
                _swapping = value;
                SwappingChanged?.Invoke();
            }
        }

        public System.Action SwappingChanged;
        public string DebugName => name;

        public abstract Vector3 GetObjectPosition();

        public abstract Vector3 GetSwapOffset();

        protected abstract void SetObjectPosition(Vector3 targetPosition);


        public virtual IEnumerator PrepareSwap()
        {
            Swapping = true;
            // Yielding null makes each base phase last at least one frame for callers that wait on
            // it.
            yield return null;
        }

        public virtual IEnumerator ExecuteSwap(Vector3 targetPosition)
        {
            // Moves in one step; SwapablePlayer overrides this with a timed move.
            SetObjectPosition(targetPosition);
            yield return null;
        }

        public virtual IEnumerator FinalizeSwap(Vector3 targetPositionAdaptation)
        {
            Swapping = false;
            yield return null;
        }

        /// <summary>
        /// Clears the flag without moving the object.
        /// </summary>
        public virtual void CancelSwap()
        {
            Swapping = false;
        }

        public void SelectByRaycast(RaycastHit selectOrigin)
        {
            // The hook runs before listeners are told, so listeners see any state it changes.
            OnSelectByRaycast(selectOrigin);

            var args = new SwapableSelectionArgs { Caller = this, Hit = selectOrigin };
            InformSelectListeners(args);
        }

        public void DeselectByRaycast(RaycastHit deselectOrigin)
        {
            OnDeselectByRaycast(deselectOrigin);

            var args = new SwapableSelectionArgs { Caller = this, Hit = deselectOrigin };
            InformDeselectListeners(args);
        }

        public void DeselectBySystem()
        {
            OnDeselectBySystem();

            // System deselections carry no hit and set TriggeredBySystem instead.
            var args = new SwapableSelectionArgs { Caller = this, Hit = null, TriggeredBySystem = true };
            InformDeselectListeners(args);
        }

        /// <summary> Override to customize behaviour. </summary>
        protected virtual void OnSelectByRaycast(RaycastHit selectOrigin) { }

        /// <summary> Override to customize behaviour. </summary>
        protected virtual void OnDeselectByRaycast(RaycastHit deselectOrigin) { }

        /// <summary> Override to customize behaviour. </summary>
        protected virtual void OnDeselectBySystem() { }

        private void InformSelectListeners(SwapableSelectionArgs args)
        {
            // Listeners are looked up on every call, so components added later are included.
            var listeners = GetComponentsInChildren<ISwapableSelectListener>(true);
            foreach (var listener in listeners)
            {
                listener.OnSwapableSelect(args);
            }
        }

        private void InformDeselectListeners(SwapableSelectionArgs args)
        {
            var listeners = GetComponentsInChildren<ISwapableDeselectListener>(true);
            foreach (var listener in listeners)
            {
                listener.OnSwapableDeselect(args);
            }
        }
    }
}
