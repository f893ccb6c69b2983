/*
 * Poses four eyelids from serialized values every frame, in edit mode as well. Each lid first gets
 * an opening angle about its local X axis and is then turned about a world-space forward axis. The
 * outer lids turn about this object's forward, and the inner lids turn about movableParts'
 * forward.
 */
using UnityEngine;

namespace Prinetix.Swaperoo {
	[ExecuteAlways]
	public class ToblasEyeAnimator : MonoBehaviour {
		[SerializeField]
		private float outerLidOpen;
		[SerializeField]
		private float innerLidOpen;
		[SerializeField]
		private float outerLidRotation;
		[SerializeField]
		private float innerLidRotation;

		[SerializeField]
		private Transform outerLidBot;
		[SerializeField]
		private Transform outerLidTop;

		[SerializeField]
		private Transform innerLidRight;
		[SerializeField]
		private Transform innerLidLeft;

		[SerializeField]
		private Transform movableParts;

		void Update() {
			// apply lid open
			outerLidTop.localRotation = Quaternion.Euler(-outerLidOpen, 0, 180);
			outerLidBot.localRotation = Quaternion.Euler(outerLidOpen, 0, 0);
			
			// apply rotation
			outerLidTop.Rotate(transform.forward, outerLidRotation, Space.World);
			outerLidBot.Rotate(transform.forward, outerLidRotation, Space.World);
			
			// apply inner lid open
			innerLidRight.localRotation = Quaternion.Euler(-innerLidOpen, 0, 180);
			innerLidLeft.localRotation = Quaternion.Euler(innerLidOpen, 0, 0);
			
			// apply rotation
			innerLidRight.Rotate(movableParts.forward, innerLidRotation, Space.World);
			innerLidLeft.Rotate(movableParts.forward, innerLidRotation, Space.World);
		}
	}
}
