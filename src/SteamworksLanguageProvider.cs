/*
 * Language provider that reports a language code to a callback, preferring the Steamworks game
 * language. If Steamworks is already initialized the callback gets that language once; otherwise
 * it first gets the system language code and then the Steamworks one when initialization succeeds.
 */
using System;
using Steamworks;
using Prinetix.LionLocalization;

namespace Prinetix.Swaperoo
{
    public class SteamworksLanguageProvider : SystemLanguageProvider
    {
        public override void RegisterGetLanguageCallback(Action<string> callback)
        {
            if (SteamManager.Initialized)
            {
                callback?.Invoke(GetSteamworksLanguage());
            }
            else
            {
                callback?.Invoke(GetSystemLanguageCode());

                SteamManager.InitializationSuccessful += () =>
                {
                    callback?.Invoke(GetSteamworksLanguage());
                };
            }
        }

        private static string GetSteamworksLanguage()
        {
            string language = SteamApps.GetCurrentGameLanguage();

            // Maps Steamworks language names to two-letter codes; names other than these four fall
            // to the default arm.
            string languageCode = language switch
            {
                "german" => "de",
                "english" => "en",
                "french" => "fr",
                "spanish" => "es",
                _ => ""
            };

            return languageCode;
        }
    }
}
