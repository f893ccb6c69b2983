/*
 * Base for option sliders that keep an integer in the save file under saveFileIdentifier. In play
 * mode, Awake loads the saved value or the default, shows it on the slider and applies it. Only
 * after that does it listen for changes, so loading never writes back. From then on every change,
 * whether from dragging, OnMove or ResetToDefault, is truncated to an int, applied through the
 * overridable ApplyValue and saved.
 */
using Prinetix.LionLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Prinetix.Swaperoo
{
    public abstract class SavedSlider : Selectable, IUIOption
    {
        [SerializeField] private string saveFileIdentifier;
        [SerializeField] private int defaultValue = 60;
        [SerializeField] protected Slider slider;
        [SerializeField] private TextMeshProUGUI sliderValueDisplay;
        
        protected override void Awake()
        {
            base.Awake();

            // Selectable also runs in the editor, so without this check edit mode would read the
            // save file and wire the listener.
            if (Application.IsPlaying(gameObject))
            {
                InitializeSlider();
                slider.onValueChanged.AddListener(OnSliderChanged);
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            if(slider != null)
            {
                slider.onValueChanged.RemoveListener(OnSliderChanged);
            }
        }
        
        public void ResetToDefault()
        {
            slider.value = defaultValue;
        }
        
        public override void OnMove(AxisEventData eventData)
        {
            if(!interactable)
                return;
            
            if (eventData.moveDir == MoveDirection.Left)
            {
                // Each step moves one unit; the slider clamps to its own range, so pressing left
                // at the minimum changes nothing.
                slider.value -= 1f;
            }
            else if(eventData.moveDir == MoveDirection.Right)
            {
                slider.value += 1f;
            }
            else
            {
                base.OnMove(eventData);
            }
        }

        protected virtual void OnSliderChanged(float newSliderValue)
        {
            ApplyValue((int)newSliderValue);
            SaveFile.Current.SetOption(saveFileIdentifier, (int)newSliderValue);
        }
        
        private void InitializeSlider()
        {
            var value = SaveFile.Current.GetOption(saveFileIdentifier, defaultValue);
            slider.value = value;
            ApplyValue(value);
        }

        protected virtual void ApplyValue(int newSliderValue)
        {
            SetValueDisplay(newSliderValue.ToString());
        }
        
        protected void SetValueDisplay(string text)
        {
            sliderValueDisplay.text = text;
        }
    }
}
