/*
 * Base asset that pairs a localization key for an option's display name with a method that builds
 * the option.
 */
using UnityEngine;

namespace Prinetix.Swaperoo
{
    public abstract class OptionWrapper : ScriptableObject
    {
        public const string CreateOptionsMenu = "Prinetix/Swaperoo/Menu Options/";

        [SerializeField] private string displayNameKey;
        public string DisplayNameKey => displayNameKey;
        
        public abstract Option GetOption();
    }
}
