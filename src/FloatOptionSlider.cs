/*
 * Maps an integer slider position to a float option under a configurable ID and shows it with two
 * decimals.
 */
using UnityEngine;

namespace Prinetix.Swaperoo 
{
    public class FloatOptionSlider : SavedSlider
    {
        [SerializeField] private string optionId;
        
        protected override void ApplyValue(int newSliderValue)
        {
            // Divides by 100, so a slider value of 150 shows as "1.50".
            float adjustedValue = newSliderValue / 100f;
            string displayValue = adjustedValue.ToString("n2");
            SetValueDisplay(displayValue);
            Option<float> option = new(optionId, adjustedValue);
            option.Apply();
        }
    }
}
