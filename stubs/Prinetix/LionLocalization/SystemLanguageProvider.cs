// Stand-in for the maker's localization library (Prinetix.LionLocalization): the language provider that reports the
// operating system's language, base of the game's own providers.
using System;
using UnityEngine;

namespace Prinetix.LionLocalization
{
    public class SystemLanguageProvider : ScriptableObject
    {
        /// <summary>Reports the language code once, at once; derived providers may report again later.</summary>
        public virtual void RegisterGetLanguageCallback(Action<string> callback)
        {
            callback?.Invoke(GetSystemLanguageCode());
        }

        /// <summary>Two-letter code of Application.systemLanguage, or "" for other languages (the game ships en, de, fr, es).</summary>
        protected static string GetSystemLanguageCode() => Application.systemLanguage switch
        {
            SystemLanguage.English => "en",
            SystemLanguage.German => "de",
            SystemLanguage.French => "fr",
            SystemLanguage.Spanish => "es",
            _ => "",
        };
    }
}
