/*
 * Cycles through an IOptionProvider's choices, applying each choice and saving its index under
 * saveFileIdentifier. In play mode, Awake loads the saved index, or the provider's default, and
 * applies it without saving. Next and previous step one place with wrap-around, apply the new
 * option, update the label and save. ResetToDefault does the same for the default index.
 */
using TMPro;
using TNRD;
using UnityEngine;
using UnityEngine.UI;

namespace Prinetix.Swaperoo
{
    public class SelectOptionUI : Selectable, IUIOption
    {
        [SerializeField] private SerializableInterface<IOptionProvider> optionProvider;
        [SerializeField] private TextMeshProUGUI optionDisplay;
        [SerializeField] private Button leftButton;
        [SerializeField] private Button rightButton;
        [SerializeField] private string saveFileIdentifier;
        
        /// <summary>
        /// Stays -1 until Awake selects the loaded index in play mode.
        /// </summary>
        private int currentOptionIndex = -1;
        private int defaultOptionIndex => optionProvider.Value.GetDefaultOptionIndex();

        protected override void Awake()
        {
            base.Awake();
            
            if (Application.IsPlaying(gameObject))
            {
                Initialize();
            }
        }

        public void ResetToDefault()
        {
            SelectOption(defaultOptionIndex);
            // The default is applied and saved at once, unlike the load in Awake, which applies
            // without saving.
            SaveOptionIndex(defaultOptionIndex);
        }

        public void SelectNextOption()
        {
            ChangeCurrentSelectedOption(1);
        }

        public void SelectPreviousOption()
        {
            ChangeCurrentSelectedOption(-1);
        }

        private void ChangeCurrentSelectedOption(int direction)
        {
            var newIndex = ModifyCurrentIndexBy(direction);
            
            SelectOption(newIndex);
            SaveOptionIndex(newIndex);
        }
        
        private void SelectOption(int index)
        {
            var option = optionProvider.Value.GetOption(index);
            
            // The provider hands back display text, already localized where it needs to be.
            var displayName = optionProvider.Value.GetOptionDisplayName(index);
            
            option.Apply();
            currentOptionIndex = index;
            UpdateDisplay(displayName, index);
        }
        
        private void Initialize()
        {
            var index = LoadOptionIndex();
            SelectOption(index);
        }

        private void UpdateDisplay(string displayName, int optionIndex)
        {
            optionDisplay.text = displayName;
        }
        
        private void SaveOptionIndex(int index)
        {
            SaveFile.Current.SetOption(saveFileIdentifier, index);
        }
        
        private int LoadOptionIndex()
        {
            return SaveFile.Current.GetOption(saveFileIdentifier, defaultOptionIndex);
        }

        /// <summary>
        /// Wraps by at most one count, which is enough for steps of ±1. With 2 options, index 1
        /// plus 1 gives 2, which becomes 0, and index 0 minus 1 gives -1, which becomes 1.
        /// </summary>
        private int ModifyCurrentIndexBy(int value)
        {
            var newValue = currentOptionIndex + value;
            var count = optionProvider.Value.GetOptionCount();
            
            if (newValue >= count)
            {
                newValue -= count;
            }
            else if (newValue < 0)
            {
                newValue += count;
            }

            return newValue;
        }
    }
}
