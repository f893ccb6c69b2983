using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// One on/off choice that publishes its value as an Option&lt;bool&gt; under its optionID: the
    /// serialized one, or the fixed one a subclass gives.
    /// </summary>
    public class FeatureEnabledOption : OptionWrapper
    {
        [SerializeField] private bool featureEnabled;
        [SerializeField] private string featureOptionID;

        protected virtual string optionID => featureOptionID;

        public override Option GetOption()
        {
            return new Option<bool>(optionID, featureEnabled);
        }
    }
}
