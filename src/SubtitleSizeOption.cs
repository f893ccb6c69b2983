/*
 * Supplies the inspector-set font size as the SubtitleSize int option.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public class SubtitleSizeOption : OptionWrapper
    {
        [SerializeField] private int fontSize;

        public override Option GetOption()
        {
            return new Option<int>("SubtitleSize", fontSize);
        }
    }
}
