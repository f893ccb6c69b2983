/*
 * Serves a designer-made list of option assets by index, and on first use drops any asset whose
 * option is unavailable on the current platform. Only the count, default-index and option lookups
 * start that filtering; display names are read from the list as it stands and are localized from
 * each wrapper's key.
 */
using System.Collections.Generic;
using Prinetix.LionLocalization;
using UnityEngine;

namespace Prinetix.Swaperoo 
{
    public class OptionObjectProvider : MonoBehaviour, IOptionProvider
    {
        [Tooltip("Must also be included in the options collection.")]
        [SerializeField] private OptionWrapper defaultOption;
        [SerializeField] private List<OptionWrapper> options;

        private bool isInitialized = false;
        
        public Option GetOption(int index)
        {
            if (!isInitialized) Initialize();
            OptionWrapper wrapper = options[index];
            return wrapper.GetOption();
        }

        public int GetDefaultOptionIndex()
        {
            if (!isInitialized) Initialize();
            // Gives -1 when the default asset is not in the list, including when filtering has
            // removed it.
            return options.IndexOf(defaultOption);
        }

        public int GetOptionCount()
        {
            if (!isInitialized) Initialize();
            return options.Count;
        }

        public string GetOptionDisplayName(int index)
        {
            OptionWrapper wrapper = options[index];
            return Localization.GetString(wrapper.DisplayNameKey);
        }

        private void Initialize()
        {
            // Walks backwards so that RemoveAt doesn't shift entries that have not been checked
            // yet.
            for (int i = options.Count - 1; i >= 0; i--)
            {
                if (!options[i].GetOption().AvailableOnPlatform())
                {
                    options.RemoveAt(i);
                }
            }

            isInitialized = true;
        }
    }
}
