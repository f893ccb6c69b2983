/*
 * A button for one level area. Create instantiates the prefab under a parent and labels it with
 * the area's name from LevelManager. It wires the button so that every click passes the stored
 * area index to the caller's callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo {
	public class AreaSelectionElement : MonoBehaviour {
		[SerializeField]
		private Button button;
		[SerializeField]
		private TMP_Text label;

		private int areaIndex;
		private Action<int> onClick;

		public static GameObject Create(AreaSelectionElement prefab, Transform parent, int areaIndex, Action<int> onClickCallback) {
			var result = Instantiate(prefab, parent);
			
			result.button.onClick.AddListener(result.OnClick);
			result.areaIndex = areaIndex;
			result.onClick = onClickCallback;
			string areaName = LevelManager.GetAreaData(areaIndex).AreaName;
			result.label.SetText(areaName);

			return result.gameObject;
		}

		void OnClick() {
			onClick?.Invoke(areaIndex);
		}
	}
}
