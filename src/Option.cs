/*
 * Defines options keyed by an ID: by default, applying one passes it to RuntimeOptions, and it
 * counts as available on every platform unless a subclass narrows that.
 */
namespace Prinetix.Swaperoo 
{
    public abstract class Option : IOption
    {
        public string OptionID { get; }

        public Option(string optionID)
        {
            this.OptionID = optionID;
        }

        public virtual void Apply()
        {
            RuntimeOptions.SetOption(this);
        }

        public virtual bool AvailableOnPlatform()
        {
            return true;
        }
    }

    /// <summary>
    /// Adds a typed value to the base option.
    /// </summary>
    public class Option<T> : Option
    {
        public T Value;

        public Option(string optionID, T value) : base(optionID)
        {
            Value = value;
        }
    }
}
