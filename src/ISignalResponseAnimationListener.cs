/*
 * Receives start and stop notifications, as AnimationSequence sends them to its children.
 */
namespace Prinetix.Swaperoo
{
    public interface ISignalResponseAnimationListener
    {
        # nullable disable
        void OnStartAnimation();
        void OnStopAnimation();
    }
}
