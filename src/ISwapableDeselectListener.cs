/*
 * Receives SwapableSelectionArgs when a swapable object is deselected.
 */
namespace Prinetix.Swaperoo
{
    public interface ISwapableDeselectListener
    {
        void OnSwapableDeselect(SwapableSelectionArgs args);
    }
}
