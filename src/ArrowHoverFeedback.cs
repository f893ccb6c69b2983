/*
 * Grows the arrow image to 1.1 times its size when the pointer enters and shrinks it back to 1
 * when the pointer leaves. Each change takes 0.05 seconds and runs independently of
 * Time.timeScale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo {
	public class ArrowHoverFeedback : HoverFeedback {
		[SerializeField]
		private Image image;
		
		private float hoverScale = 1.1f;
		private float hoverDuration = 0.05f;
        
		private Transform imageTransform => image.transform;
		private Tween tween;
		
		protected override void StartHoverAnimation() {
			tween = imageTransform.DOScale(hoverScale, hoverDuration).SetUpdate(true);
		}
		
		protected override void EndHoverAnimation() {
			tween = imageTransform.DOScale(1, hoverDuration).SetUpdate(true);
		}
		
		void OnDestroy() {
			tween.Stop();
		}
	}
}
