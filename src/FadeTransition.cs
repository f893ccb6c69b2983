/*
 * Covers the screen at once and then fades it away. AnimateIn sets the overlay image to the chosen
 * color and makes the canvas group fully opaque on the spot. AnimateOut runs a linear DOTween fade
 * of the group's alpha from 1 to 0 over duration and returns a yield instruction that waits for
 * it. The running tween is kept so StopRunning and OnDestroy can stop it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo
{
    public class FadeTransition : Transition
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Image image;
        [SerializeField] private Color color = Color.white;
        [SerializeField] private float duration;

        private Tween tween;

        public override float Duration => duration;

        public override void StopRunning()
        {
            tween.Stop();
        }

        public override YieldInstruction AnimateIn()
        {
            image.color = color;
            canvasGroup.alpha = 1;

            // A coroutine that yields null resumes on the next frame.
            return null;
        }

        public override YieldInstruction AnimateOut()
        {
            tween.Stop(true);
            // From(1) forces the fade to start at full alpha even if the group was left partly
            // faded.
            tween = canvasGroup.DOFade(0, duration).From(1).SetEase(Ease.Linear);

            return tween.WaitForCompletion();
        }

        private void OnDestroy()
        {
            tween.Stop();
        }
    }
}
