/*
 * Base for hover effects: the EventSystem's pointer enter and exit calls are forwarded to the
 * subclass's start and end animations, and the event data is ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinetix.Swaperoo {
	public abstract class HoverFeedback : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
		protected abstract void StartHoverAnimation();
		protected abstract void EndHoverAnimation();
		public void OnPointerEnter(PointerEventData eventData) {
			StartHoverAnimation();
		}

		public void OnPointerExit(PointerEventData eventData) {
			EndHoverAnimation();
		}
	}
}
