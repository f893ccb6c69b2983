using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// One on/off choice that publishes its value as an Option&lt;bool&gt; under the subclass's
    /// optionID.
    /// </summary>
    public abstract class FeatureEnabledOption : OptionWrapper
    {
        [SerializeField] private bool featureEnabled;

        protected abstract string optionID { get; }

        public override Option GetOption()
        {
            return new Option<bool>(optionID, featureEnabled);
        }
    }
}
