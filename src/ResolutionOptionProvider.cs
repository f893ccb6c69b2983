/*
 * On first use, builds resolution options from the screen's reported resolutions, skipping repeats
 * of the same size, and serves them by index. Every public method builds the list first if needed,
 * so they can be called in any order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinetix.Swaperoo 
{
    public class ResolutionOptionProvider : MonoBehaviour, IOptionProvider
    {
        private readonly string optionID = "ScreenResolution";
        
        private List<ResolutionOption> resolutionOptions;
        private bool initialized;

        public int GetDefaultOptionIndex()
        {
            if (!initialized) Initialize();
            // Defaults to the last entry; with no resolutions reported, this is -1.
            return GetOptionCount() - 1;
        }

        public Option GetOption(int index)
        {
            if (!initialized) Initialize();
            return resolutionOptions[index];
        }

        public int GetOptionCount()
        {
            if (!initialized) Initialize();
            return resolutionOptions.Count;
        }

        public string GetOptionDisplayName(int index)
        {
            if (!initialized) Initialize();
            ResolutionOption option = resolutionOptions[index];
            return option.GetDisplayName();
        }

        private void Initialize()
        {
            resolutionOptions = new List<ResolutionOption>();

            // Starts at 0 x 0 so that any real first resolution counts as different and is kept.
            Resolution prevResolution = new();
            
            foreach (Resolution resolution in Screen.resolutions)
            {
                // Compares only with the last kept entry, so adjacent entries of the same size
                // collapse into the first one. For example, 1920 x 1080 at 60 Hz followed by 1920
                // x 1080 at 144 Hz keeps only the 60 Hz entry.
                if (!AreSameResolution(prevResolution, resolution))
                {
                    ResolutionOption resolutionOption = new ResolutionOption(optionID, resolution);
                    resolutionOptions.Add(resolutionOption);
                    prevResolution = resolution;
                }
            }

            initialized = true;
        }

        private bool AreSameResolution(Resolution resolution, Resolution otherResolution) 
            => resolution.width == otherResolution.width && resolution.height == otherResolution.height;
    }
}
