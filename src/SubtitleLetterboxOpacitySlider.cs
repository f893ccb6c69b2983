/*
 * Besides showing the number, applies each slider value as the LetterBoxOpacity int option.
 */
namespace Prinetix.Swaperoo
{
    public class SubtitleLetterboxOpacitySlider : SavedSlider
    {
        protected override void ApplyValue(int newSliderValue)
        {
            base.ApplyValue(newSliderValue);
            
            new Option<int>("LetterBoxOpacity", newSliderValue).Apply();
        }
    }
}
