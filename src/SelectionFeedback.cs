using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinetix.Swaperoo {

	/// <summary>
	/// This component detects selection and de-selection and prompts the derived classes to animate those events
	/// </summary>
	public abstract class SelectionFeedback : MonoBehaviour, ISelectHandler, IDeselectHandler {
		protected abstract void AnimateSelect();
		protected abstract void AnimateDeselect();

		/// <summary>
		/// Starts in the deselected state so nothing looks selected before the event system selects
		/// it.
		/// </summary>
		protected virtual void Awake() {
			OnDeselect();
		}

		/// <summary>
		/// The default argument lets code call these without an event.
		/// </summary>
		public void OnSelect(BaseEventData eventData = null) {
			AnimateSelect();
		}

		public void OnDeselect(BaseEventData eventData = null) {
			AnimateDeselect();
		}
	}
}
