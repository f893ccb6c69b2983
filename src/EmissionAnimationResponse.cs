/*
 * Maps a signal to the emission animation: true plays the picked-up look and false plays the
 * dropped look.
 */
namespace Prinetix.Swaperoo
{
    public class EmissionAnimationResponse : EmissionAnimation, ISignalResponse
    {
        public void OnSignalResponseChanged(bool signal)
        {
            if (signal)
            {
                AnimateToPickedUp();
            }
            else
            {
                AnimateToDropped();
            }
        }
    }
}
