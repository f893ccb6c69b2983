/*
 * Shows the highlight image in its authored colour while selected and makes it fully transparent
 * when deselected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo {
	public class HighlightSelectionFeedback : SelectionFeedback {
		[SerializeField]
		private Image highlight;
		
		Color originalColor;
		Color disabledColor = new Color(1, 1, 1, 0);
		
		Color currentColor {
			get => highlight.color;
			set => highlight.color = value;
		}

		protected void Reset() {
			if (highlight == null) {
				highlight = GetComponentInChildren<Image>();
			}
		}
		

		protected override void Awake() {
			// The colour must be saved before base.Awake, which deselects and would otherwise
			// leave the transparent colour recorded as the original.
			originalColor = currentColor;
			base.Awake();
		}
        
		protected override void AnimateDeselect() {
			currentColor = disabledColor;
		}

		protected override void AnimateSelect() {
			currentColor = originalColor;
		}
	}
}
