/*
 * On button submit, the highlight image grows to 1.25 times its size while fading from full alpha
 * to zero over 0.1 seconds. Both tweens use OutSine and are joined into one sequence that ignores
 * Time.timeScale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo {
	public class HighlightClickFeedback : ClickFeedback {
		[SerializeField]
		private Image highlight;

		private float submitScale = 1.25f;
		private float submitDuration = 0.1f;
		private Ease submitEase = Ease.OutSine;
		
		private Sequence submitAnimation;

		protected override void AnimateSubmit() {

			// create scale tween
			var scaleTween = highlight.transform.DOScale(submitScale, submitDuration)
				.OnComplete(() => highlight.transform.localScale = Vector3.one)
				.SetEase(submitEase);
			
			// create fade tween
			var fadeTween = highlight.DOFade(0, submitDuration).From(1).SetEase(submitEase);
			
			// combine with sequence
			submitAnimation = DOTween.Sequence();
			submitAnimation.SetUpdate(true);
			submitAnimation.Join(scaleTween);
			submitAnimation.Join(fadeTween);
		}

		protected override void Reset() {
			base.Reset();
			if (highlight == null) {
				highlight = GetComponentInChildren<Image>();
			}
		}
		
		void OnDestroy() {
			submitAnimation.Stop();
		}
	}
}
