/*
 * An on/off option that uses the TextCaps ID.
 */
namespace Prinetix.Swaperoo
{
    public class TextCapsOption : FeatureEnabledOption
    {
        protected override string optionID => "TextCaps";
    }
}
