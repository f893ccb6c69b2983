/*
 * An option that carries one screen size, labelled "width x height" and applied through
 * Screen.SetResolution.
 */
using UnityEngine;

namespace Prinetix.Swaperoo 
{
    public class ResolutionOption : Option
    {
        private readonly Resolution resolution;

        public ResolutionOption(string optionID, Resolution resolution) : base(optionID)
        {
            this.resolution = resolution;
        }

        public string GetDisplayName() 
            => $"{resolution.width} x {resolution.height}";

        /// <summary>
        /// Passes the current fullscreen mode so that only the size changes.
        /// </summary>
        public override void Apply() 
            => Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode);
    }
}
