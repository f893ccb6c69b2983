/*
 * On button submit, the arrow image pops from 1.3 times its size back to 1 over 0.1 seconds.
 * SetUpdate(true) lets it play while Time.timeScale is zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo {
	public class ArrowClickFeedback : ClickFeedback {
		[SerializeField]
		private Image image;

		private float submitScale = 1.3f;
		private float submitDuration = 0.1f;
        
		private Transform imageTransform => image.transform;
		private Tween tween;

		protected override void AnimateSubmit() {
			tween = imageTransform.DOScale(1, submitDuration).From(submitScale).SetUpdate(true);
		}

		void OnDestroy() {
			tween.Stop();
		}
	}
}
