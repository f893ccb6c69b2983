/*
 * A provider exposes an option count, a default index, and per-index names and Option values;
 * options have IDs, and UI options can reset to their default.
 */
namespace Prinetix.Swaperoo
{
    public interface IOptionProvider
    {
        int GetOptionCount();
        int GetDefaultOptionIndex();
        string GetOptionDisplayName(int index);
        Option GetOption(int index);
    }

    public interface IOption
    {
        string OptionID { get; }
    }

    public interface IUIOption
    {
        void ResetToDefault();
    }
}
