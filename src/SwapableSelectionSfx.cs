/*
 * Plays a sound on select and on deselect. It adds an unmark sound when the deselection was not
 * triggered by the system.
 */
using AK.Wwise;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SwapableSelectionSfx : MonoBehaviour, ISwapableSelectListener, ISwapableDeselectListener
    {
        [SerializeField] Event selectEvent;
        [SerializeField] Event deselectEvent;
        [SerializeField] Event unmarkEvent;

        public void OnSwapableSelect(SwapableSelectionArgs args)
        {
            selectEvent.Post(gameObject);
        }

        public void OnSwapableDeselect(SwapableSelectionArgs args)
        {
            deselectEvent.Post(gameObject);
            if (!args.TriggeredBySystem)
            {
                unmarkEvent.Post(gameObject);
            }
        }
    }
}
