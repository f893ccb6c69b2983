/*
 * Scrolls a ScrollRect vertically at a constant rate, starting from initialPosition.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo {
	public class AutoScroll : MonoBehaviour {
		[SerializeField]
		private ScrollRect scrollRect;
		[SerializeField]
		private float velocity = 1;

		[SerializeField]
		private float initialPosition;

		void Start() {
			scrollRect.verticalNormalizedPosition = initialPosition;
		}

		void Update() {
			// Positive velocity moves toward the top (1); a velocity of 1 crosses the whole range
			// in one second.
			float scroll = scrollRect.verticalNormalizedPosition + velocity * Time.deltaTime;
            
			// Set the new content position.
			scrollRect.verticalNormalizedPosition = scroll;
		}
	}
}
