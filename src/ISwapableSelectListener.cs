/*
 * Receives SwapableSelectionArgs when a swapable object is selected.
 */
namespace Prinetix.Swaperoo
{
    public interface ISwapableSelectListener
    {
        void OnSwapableSelect(SwapableSelectionArgs args);
    }
}
