using UnityEngine;

namespace Prinetix.Swaperoo {
	/// <summary>
	/// A bit rotation component that tries to constantly orientate towards the player, should only be used on the toblas eye
	/// </summary>
	public class LookAtAnimator : MonoBehaviour, ILevelLoadHandler {
		[SerializeField]
		private float rotationSpeed = 1.0f;
		[SerializeField]
		private float minRotationAngle = 0.0f;
		[SerializeField]
		private float maxRotationAngle;
		
		[SerializeField]
		private bool debug;
		
		private Transform target;

		void Update() {
			Quaternion targetRotation = Quaternion.identity;
			
			if (target) {
				// rotation should be the forward vector of the target position towards the parent position
				targetRotation = Quaternion.LookRotation(target.position - transform.position, transform.parent.up);
			}
			else {
				//if no target is given we orient us in the forward vector of the parent
				targetRotation = Quaternion.LookRotation(transform.parent.forward);
			}

			// Slerp by deltaTime * rotationSpeed closes that fraction of the remaining gap each
			// frame, so the turn eases out and never quite lands exactly.
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * rotationSpeed);
			// The clamp runs in local space, after the world-space slerp, so the limits hold
			// relative to the parent whatever the target position.
			transform.localRotation = ClampRotation(transform.localRotation);
		}


		//clamps an angle between min and max
		Quaternion ClampRotation(Quaternion rotation) {
			// ToAngleAxis yields an angle in 0..360 degrees; one past 180 is the shorter turn the
			// other way about the reversed axis. Only its magnitude is clamped.
			rotation.ToAngleAxis(out float totalAngle, out Vector3 axis);
			if (totalAngle > 180) {
				totalAngle = 360 - totalAngle;
				axis = -axis;
			}
			totalAngle = Mathf.Clamp(totalAngle, minRotationAngle, maxRotationAngle);
			return Quaternion.AngleAxis(totalAngle, axis);
		}

		/// <summary>
		/// Until the first level load the target is unset and the eye faces the parent's forward.
		/// </summary>
		public void OnLevelLoaded(LevelLoadedArgs args) {
			target = args.PlayerObject.transform;
		}
	}
}
