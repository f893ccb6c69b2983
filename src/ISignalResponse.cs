namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Generic Interface to react on signal changes, e.g E3Nodes.
    /// </summary>
    public interface ISignalResponse
    {
        # nullable disable
        /// <summary>
        /// Called with the new signal state each time it changes.
        /// </summary>
        void OnSignalResponseChanged(bool signal);
        # nullable enable
    }
}
