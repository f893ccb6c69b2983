/*
 * Posts the assigned Wwise event on this object each time the button is clicked.
 */
using AK.Wwise;
using UnityEngine;

namespace Prinetix.Swaperoo {
	public class SoundClickFeedback : ClickFeedback {
		[SerializeField]
		private Event soundEvent;

		protected override void AnimateSubmit() {
			soundEvent?.Post(gameObject);
		}
	}
}
