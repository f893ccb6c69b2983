using Prinetix.MangoMenus;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Lists the unlocked levels of the area set by SetArea; choosing one loads it through
    /// LevelManager.
    /// </summary>
    public class LevelSelectionPanel : Panel
    {
        [SerializeField] private LevelSelectionElement selectionElementPrefab;
        [SerializeField] private RectTransform selectionElementParent;
        [SerializeField] private PanelSelection panelSelection;

        private int areaIndex;

        public void SetArea(int areaIndex)
        {
            this.areaIndex = areaIndex;
        }

        /// <summary>
        /// Old elements are cleared on every open so the list follows the chosen area and current
        /// unlock state.
        /// </summary>
        protected override void OpenPanelInternal(bool informListeners = true)
        {
            DestroyElements();

            var firstElementSet = false;
            foreach (LevelData level in LevelManager.GetAreaData(areaIndex).Levels)
            {
                int levelIndex = LevelManager.GetLevelIndex(level.Key);
                if (levelIndex <= LevelManager.CurrentLevelIndex)
                {
                    var createdElement = LevelSelectionElement.Create(selectionElementPrefab, selectionElementParent, levelIndex, OnElementClick);

                    // The first unlocked level gets initial focus.
                    if (!firstElementSet)
                    {
                        panelSelection.ChangeInitialSelection(createdElement);
                        firstElementSet = true;
                    }
                }
            }

            base.OpenPanelInternal(informListeners);
        }

        private void OnElementClick(int levelIndex)
        {
            LevelManager.LoadLevel(levelIndex);
        }

        private void DestroyElements()
        {
            for (var i = selectionElementParent.childCount - 1; i >= 0; i--)
            {
                Destroy(selectionElementParent.GetChild(i).gameObject);
            }
        }
    }
}
