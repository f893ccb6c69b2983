using UnityEngine;

namespace Prinetix.Swaperoo
{
    /// <summary>
    /// One selectable screen mode; the FullScreenModeOption it supplies decides whether the mode is
    /// offered on the running platform.
    /// </summary>
    public class DisplayModeOption : OptionWrapper
    {
        [SerializeField] private FullScreenMode displayMode;

        public override Option GetOption()
        {
            return new FullScreenModeOption("FullScreenMode", displayMode);
        }
    }
}
