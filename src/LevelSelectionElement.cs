using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo
{
    public class LevelSelectionElement : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text label;
        [SerializeField] private Image preview;

        private int levelIndex;
        private Action<int> onClick;

        /// <summary>
        /// Shows the level's number (counted from 1) and preview picture; returns the GameObject so
        /// the caller can pass it to a selection API.
        /// </summary>
        public static GameObject Create(LevelSelectionElement prefab, Transform parent, int levelIndex, Action<int> onClickCallback)
        {
            var result = Instantiate(prefab, parent);

            result.button.onClick.AddListener(result.OnClick);
            result.levelIndex = levelIndex;
            result.onClick = onClickCallback;
            result.label.SetText((levelIndex + 1).ToString());
            result.preview.sprite = LevelManager.GetLevelData(levelIndex).PreviewPicture;

            return result.gameObject;
        }

        private void OnClick()
        {
            onClick?.Invoke(levelIndex);
        }
    }
}
