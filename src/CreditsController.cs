using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Prinetix.Swaperoo {
	public class CreditsController : MonoBehaviour {
		[SerializeField]
		private ScrollRect scrollRect;
		[SerializeField]
		private float scrollFinishedValue;
		[SerializeField]
		private LoadRequestAsset finishedLoadRequest;
		[SerializeField]
		private InputActionReference skipAction;

		public static Action CreditsStarted;
		public static Action CreditsEnded;
		
		void OnEnable() {
			skipAction.action.Enable();
			CreditsStarted?.Invoke();
			CursorController.AddCursorModeRequest(this, CursorLockMode.Confined, 1);
		}

		void OnDisable() {
			CursorController.RemoveCursorModeRequest(this);
		}

		void Update() {
			// Finishing requires the position to fall below scrollFinishedValue, so the credits
			// must scroll downward.
			if (scrollRect.verticalNormalizedPosition < scrollFinishedValue) {
				// Deactivating stops further Updates, so the load is requested only once.
				gameObject.SetActive(false);
				LoadFinishedLoadRequest();
			}

			// A skip can fire on several frames and call Load again each time.
			if (skipAction.WasPressed()) {
				LoadFinishedLoadRequest();
			}
		}

		void LoadFinishedLoadRequest() {
			CreditsEnded?.Invoke();
			finishedLoadRequest.Load();
		}
	}
}
