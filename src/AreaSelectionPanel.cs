/*
 * Rebuilds the list of areas each time the panel opens. Old children of the parent are destroyed,
 * and one element is created for each unlocked area in index order. Clicking an element gives its
 * area to the level selection panel and asks PanelManager to open that panel. The base open runs
 * only after the list is rebuilt.
 */
using Prinetix.MangoMenus;
using UnityEngine;

namespace Prinetix.Swaperoo {
	public class AreaSelectionPanel : Panel {
		[SerializeField]
		private AreaSelectionElement selectionElementPrefab;

		[SerializeField]
		private RectTransform selectionElementParent;

		[SerializeField]
		private LevelSelectionPanel levelSelectionPanel;

		[SerializeField]
		private PanelSelection panelSelection;

		protected override void OpenPanelInternal(bool informListeners = true) {
			DestroyElements();
			
			int areaCount = LevelManager.AreaCount;
			var firstElementSet = false;
			for (var i = 0; i < areaCount; i++) {
				if (LevelManager.IsAreaUnlocked(i)) {
					var createdElement = AreaSelectionElement.Create(selectionElementPrefab, selectionElementParent, i, OnElementClick);

					// Only the first unlocked area, the lowest index, becomes the initial
					// selection; if no area is unlocked the selection is left unchanged.
					if (!firstElementSet) {
						panelSelection.ChangeInitialSelection(createdElement);
						firstElementSet = true;
					}
				}
			}
			
			base.OpenPanelInternal(informListeners);
		}

		void OnElementClick(int areaIndex) {
			levelSelectionPanel.SetArea(areaIndex);
			PanelManager.RequestOpen(levelSelectionPanel.ID);
		}

		void DestroyElements() {
			for (var i = selectionElementParent.childCount-1; i >= 0; i--) {
				Destroy(selectionElementParent.GetChild(i).gameObject);
			}
		}
	}
}
