/*
 * Posts the assigned Wwise event on this object when it is selected; deselection plays nothing.
 */
using AK.Wwise;
using UnityEngine;

namespace Prinetix.Swaperoo {
	public class SoundSelectFeedback : SelectionFeedback {
		[SerializeField]
		private Event soundEvent;

		protected override void AnimateSelect() {
			soundEvent?.Post(gameObject);
		}

		protected override void AnimateDeselect() {
		}
	}
}
