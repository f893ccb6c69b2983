/*
 * An on/off option that uses the SubtitleEnabled ID.
 */
namespace Prinetix.Swaperoo
{
    public class SubtitleOption : FeatureEnabledOption
    {
        protected override string optionID => "SubtitleEnabled";
    }
}
