/*
 * Gives its FeatureEnabledOption base the fixed ID "LetterBoxEnabled".
 */
namespace Prinetix.Swaperoo 
{
    public class LetterBoxingOption : FeatureEnabledOption
    {
        protected override string optionID
        {
            get { return "LetterBoxEnabled"; }
        }
    }
}
