/*
 * Offers two VSync choices to an option picker, off at index 0 and on at index 1, with on as the
 * default.
 */
using System;
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class VSyncOptionProvider : MonoBehaviour, IOptionProvider
    {
        [SerializeField] private string disabledKey;
        [SerializeField] private string enabledKey;
        
        private const string OptionId = "VSync";
        
        public int GetOptionCount() => 2;
        
        public int GetDefaultOptionIndex() => 1;

        public string GetOptionDisplayName(int index)
        {
            return index switch
            {
                0 => LionLocalization.Localization.GetString(disabledKey),
                1 => LionLocalization.Localization.GetString(enabledKey),
                _ => throw new ArgumentOutOfRangeException(nameof(index), index, null)
            };
        }

        public Option GetOption(int index)
        {
            // The index is used directly as the vSync count, so 0 is off and 1 syncs every
            // vertical blank. No range check happens here, whereas GetOptionDisplayName throws for
            // any other index.
            return new VSyncOption(OptionId, index);
        }
    }
}
