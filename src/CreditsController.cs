/*
 * Runs the credits screen: enabling it turns on the skip action, raises CreditsStarted and
 * requests a confined cursor from CursorController, and disabling it withdraws that request.
 * SetActive(false) in Update triggers OnDisable at once, so the cursor request is released before
 * CreditsEnded fires and the finishing request loads.
 */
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
			// must scroll downward; a skip finishes them at once.
			if (scrollRect.verticalNormalizedPosition < scrollFinishedValue || skipAction.WasPressed()) {
				gameObject.SetActive(false);
				LoadFinishedLoadRequest();
			}
		}

		void LoadFinishedLoadRequest() {
			CreditsEnded?.Invoke();
			finishedLoadRequest.Load();
		}
	}
}
