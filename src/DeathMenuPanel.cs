using Prinetix.MangoMenus;
using UnityEngine;

namespace Prinetix.Swaperoo {
	public class DeathMenuPanel : Panel {
		[SerializeField]
		private SingleSceneLoadRequestAsset mainMenuRequest;

		/// <summary>
		/// Closing goes through PanelManager, while ReturnToMainMenu closes the panel directly.
		/// </summary>
		public void ReloadLevel() {
			PanelManager.RequestClose(ID);
			Resume();
			LevelManager.ReloadCurrentLevel(false);
		}

		public void ReturnToMainMenu() {
			ClosePanel();
			Resume();
			mainMenuRequest.Load();
		}

		/// <summary>
		/// Undoes what DeathFeedback did on death: time runs at normal speed and gameplay input is on again.
		/// </summary>
		private static void Resume() {
			Time.timeScale = 1f;
			PlayerInput.SetGameplayInputMap(true);
		}
	}
}
