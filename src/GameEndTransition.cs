/*
 * A transition whose in-animation shows its canvas group and tweens an image from a start color to
 * an end color over the set duration along a curve; its out-animation hides the group at once. The
 * first instance to start registers itself in the static Instance field, and later ones leave it
 * unchanged.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo
{
    public class GameEndTransition : Transition
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Image image;
        [SerializeField] private AnimationCurve curve;
        [SerializeField] private float duration;
        [SerializeField] private Color startColor = Color.white;
        [SerializeField] private Color endColor = Color.white;

        private Tween tween;

        public static GameEndTransition Instance;
        
        public override float Duration => duration;

        private void Start()
        {
            if (Instance == null) Instance = this;
        }

        public override void StopRunning()
        {
            tween.Stop(false);
        }

        public override YieldInstruction AnimateIn()
        {
            image.color = startColor;
            canvasGroup.alpha = 1f;
            
            // Any earlier tween is stopped before the new one replaces it in the field.
            tween.Stop(true);
            tween = image.DOColor(endColor, duration).SetEase(curve);
            return tween.WaitForCompletion();
        }

        public override YieldInstruction AnimateOut()
        {
            canvasGroup.alpha = 0f;
            // Returning null makes a coroutine that yields on this resume on the next frame.
            return null;
        }

        private void OnDestroy()
        {
            tween.Stop(false);
        }
    }
}
