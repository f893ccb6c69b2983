// Stand-in for the maker's localization library (Prinetix.LionLocalization): string and asset look-up in the
// current language from a plain tab-separated table that ships with the game, so the game runs without the library.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Prinetix.LionLocalization
{
    /// <summary>
    /// Strings come from tables loaded with <see cref="LoadTable"/>: UTF-8, tab-separated, first row
    /// <c>key&lt;TAB&gt;en&lt;TAB&gt;de…</c> (language codes), then one row per key; blank lines and lines starting
    /// with '#' are skipped; in cells <c>\n</c>, <c>\t</c> and <c>\\</c> stand for newline, tab and backslash.
    /// A text missing in the current language falls back to the table's first language; an unknown key
    /// returns the key itself (with one warning). EngineLoop.Reset keeps the strings and drops registered assets.
    /// </summary>
    public static class Localization
    {
        static readonly Dictionary<string, Dictionary<string, string>> strings = new();
        static readonly Dictionary<(string key, string language), Object> assets = new();
        static readonly HashSet<string> warnedKeys = new();
        static string defaultLanguage;
        static string currentLanguage = "en";

        static Localization()
        {
            // The string table is the game's data and stays, like SceneCatalog; registered assets are objects,
            // which Reset destroys.
            EngineLoop.Resetting += () =>
            {
                assets.Clear();
                warnedKeys.Clear();
                currentLanguage = "en";
            };
        }

        /// <summary>Code of the language look-ups use, e.g. "en", "de".</summary>
        public static string CurrentLanguage
        {
            get => currentLanguage;
            set => currentLanguage = value;
        }

        /// <summary>Takes the language from a provider; it may report again later (empty codes are ignored).</summary>
        public static void UseLanguageProvider(SystemLanguageProvider provider)
        {
            provider.RegisterGetLanguageCallback(code =>
            {
                if (!string.IsNullOrEmpty(code))
                {
                    currentLanguage = code;
                }
            });
        }

        /// <summary>Not in the original library: loads (and merges) a string table file.</summary>
        public static void LoadTable(string path)
        {
            string[] lines = File.ReadAllLines(path);
            string[] languages = null;
            foreach (string line in lines)
            {
                if (line.Length == 0 || line.StartsWith('#'))
                {
                    continue;
                }

                string[] cells = line.Split('\t');
                if (languages == null)
                {
                    languages = cells;
                    defaultLanguage ??= cells.Length > 1 ? cells[1] : null;
                    continue;
                }

                for (int i = 1; i < cells.Length && i < languages.Length; i++)
                {
                    SetString(cells[0], languages[i], Unescape(cells[i]));
                }
            }
        }

        /// <summary>Not in the original library: sets one text of the table.</summary>
        public static void SetString(string key, string language, string text)
        {
            if (!strings.TryGetValue(key, out var texts))
            {
                strings[key] = texts = new Dictionary<string, string>();
            }

            texts[language] = text;
            defaultLanguage ??= language;
        }

        /// <summary>Not in the original library: registers an asset under a key, for one language or (null) for all.</summary>
        public static void RegisterAsset(string key, Object asset, string language = null)
        {
            assets[(key, language)] = asset;
        }

        public static string GetString(string key)
        {
            if (key != null && strings.TryGetValue(key, out var texts)
                && (texts.TryGetValue(currentLanguage, out string text) && !string.IsNullOrEmpty(text)
                    || defaultLanguage != null && texts.TryGetValue(defaultLanguage, out text)))
            {
                return text;
            }

            if (warnedKeys.Add(key ?? string.Empty))
            {
                Debug.LogWarning($"[Localization] No text for key \"{key}\".");
            }

            return key;
        }

        public static string GetString(string key, params object[] args) => string.Format(GetString(key), args);

        public static T GetAsset<T>(string key) where T : Object
        {
            if (key != null && (assets.TryGetValue((key, currentLanguage), out Object asset) || assets.TryGetValue((key, null), out asset)))
            {
                return asset as T;
            }

            return null;
        }

        static string Unescape(string cell)
        {
            if (!cell.Contains('\\'))
            {
                return cell;
            }

            var builder = new System.Text.StringBuilder(cell.Length);
            for (int i = 0; i < cell.Length; i++)
            {
                char c = cell[i];
                if (c == '\\' && i + 1 < cell.Length)
                {
                    char next = cell[++i];
                    builder.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                }
                else
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }
    }
}
