// Stand-in for Unity's system language (UnityEngine.SystemLanguage, Application.systemLanguage), which the core
// stand-in does not provide: the operating system's UI language, for the localization stand-in's language provider.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>Only the languages the game ships (en, de, fr, es); any other is Unknown.</summary>
    public enum SystemLanguage
    {
        English,
        French,
        German,
        Spanish,
        Unknown,
    }

    public static class SystemLanguageExtensions
    {
        extension(Application)
        {
            /// <summary>The operating system's UI language.</summary>
            public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
            {
                "en" => SystemLanguage.English,
                "fr" => SystemLanguage.French,
                "de" => SystemLanguage.German,
                "es" => SystemLanguage.Spanish,
                _ => SystemLanguage.Unknown,
            };
        }
    }
}
