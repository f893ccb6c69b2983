/*
 * Applies the slider's integer value as the "FieldOfView" option after the base slider handling
 * runs.
 */
namespace Prinetix.Swaperoo 
{
    public class FieldOfViewSlider : SavedSlider
    {
        protected override void ApplyValue(int newSliderValue)
        {
            base.ApplyValue(newSliderValue);
            Option<int> fov = new("FieldOfView", newSliderValue);
            fov.Apply();
        }
    }
}
