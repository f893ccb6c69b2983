/*
 * Turns object-swap input into selection changes and, once two objects are selected, into a swap
 * request. The first raycast hit is toggled between selected and deselected through the shared
 * selection mediator, and the outcome is reported to a callback on every call. When a change
 * leaves at least two selections, both are force-deselected and handed to a new request.
 */
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class ObjectSwapInput : ISwapInputProcessor
    {
        public ObjectSwapInput(SelectionMediator selectionMediator, Action<ObjectSwapInputArgs> objectSwapInputCallback)
        {
            this.selectionMediator = selectionMediator;
            this.objectSwapInputCallback = objectSwapInputCallback;
        }

        private readonly SelectionMediator selectionMediator;
        private readonly Action<ObjectSwapInputArgs> objectSwapInputCallback;
        /// <summary>
        /// Reused for every request; the request constructor copies the first two entries into its
        /// own fields, so refilling the array later does not alter earlier requests.
        /// </summary>
        private readonly ISwapable[] selectionBuffer = new ISwapable[2];

        public bool InputPresent()
        {
            return PlayerInput.ObjectSwap;
        }

        public bool TryBuildSwapRequest(RaycastHit[] hits, int hitCount, out SwapRequest swapRequest)
        {
            if (TryGetSwapable(hits, hitCount, out ISwapable swapable, out RaycastHit hit))
            {
                bool hasChanged = TryChangeSelection(swapable, hit, out ObjectSelectionResponse response);
                // The callback fires even when nothing changed, with a None response, so listeners
                // see every click on a swapable.
                objectSwapInputCallback(new ObjectSwapInputArgs { Response = response, Hit = hit });

                // Checked only after a successful change, so a refused select or deselect never
                // produces a request.
                if (hasChanged && TryGetSwapSelection(selectionBuffer))
                {
                    foreach (var selection in selectionBuffer)
                    {
                        selectionMediator.ForceDeselect(selection);
                    }
                    swapRequest = new SwapRequest(selectionBuffer);
                    return true;
                }
            }
            else
            {
                // No swapable was found: report None with the first hit, or with a null hit when
                // nothing was hit at all.
                objectSwapInputCallback(new ObjectSwapInputArgs { Response = ObjectSelectionResponse.None, Hit = hitCount > 0 ? hits[0] : null });
            }
            swapRequest = null;
            return false;
        }

        private bool TryGetSwapable(RaycastHit[] hits, int hitCount, out ISwapable swapable, out RaycastHit hit)
        {
            if (hitCount > 0)
            {
                var raycastHit = hits[0];
                // Only the first hit is examined; the component may sit on the hit object or on
                // any of its children.
                var potentialSwapable = raycastHit.transform.gameObject.GetComponentInChildren<ISwapable>();
                if (potentialSwapable != null)
                {
                    swapable = potentialSwapable;
                    hit = raycastHit;
                    return true;
                }

            }
            swapable = null;
            hit = default;
            return false;
        }

        private bool TryGetSwapSelection(ISwapable[] selectionBuffer)
        {
            // Needs as many selections as the buffer holds, two, before copying them out.
            if (selectionMediator.SelectionCount >= selectionBuffer.Length)
            {
                selectionMediator.GetFromCurrentSelection(selectionBuffer);
                return true;
            }
            return false;
        }

        private bool TryChangeSelection(ISwapable swapable, RaycastHit changeSource, out ObjectSelectionResponse selectionResponse)
        {
            bool hasChanged;
            // Clicking a selected object tries to deselect it; any other object tries to be
            // selected, and a refusal from the mediator yields None.
            if (selectionMediator.IsSelected(swapable))
            {
                hasChanged = selectionMediator.TryDeselect(swapable, changeSource);
                selectionResponse = hasChanged ? ObjectSelectionResponse.Deselect : ObjectSelectionResponse.None;

            }
            else
            {
                hasChanged = selectionMediator.TrySelect(swapable, changeSource);
                selectionResponse = hasChanged ? ObjectSelectionResponse.Select : ObjectSelectionResponse.None;
            }
            return hasChanged;
        }
    }

    public class ObjectSwapInputArgs
    {
        public ObjectSelectionResponse Response;
        public RaycastHit? Hit;
    }
}
