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
			LevelManager.ReloadCurrentLevel(false);
		}

		public void ReturnToMainMenu() {
			ClosePanel();
			mainMenuRequest.Load();
		}
	}
}
