/*
 * Stop kills a tween only when it exists and is active; complete makes it jump to its end first.
 */
using DG.Tweening;

namespace Prinetix.Swaperoo
{
    public static class DOTweenExtensions
    {
        public static void Stop(this Tween tween, bool complete = false)
        {
            if(tween is { active: true })
                tween.Kill(complete);
        }
    }
}
