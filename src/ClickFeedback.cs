/*
 * Base for button-press effects: a subclass's AnimateSubmit listens to the button's onClick only
 * while this component is enabled. Reset takes the Button from the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo {
	public abstract class ClickFeedback : MonoBehaviour {
		[SerializeField]
		private Button button;

		protected abstract void AnimateSubmit();

		void OnEnable() {
			button.onClick.AddListener(AnimateSubmit);
		}
		void OnDisable() {
			button.onClick.RemoveListener(AnimateSubmit);
		}

		protected virtual void Reset() {
			if (button == null) {
				button = GetComponent<Button>();
			} 
		}
	}
}
