/*
 * Lookups go through Load, which builds the dictionary for the chosen language on first use and
 * caches it until SetLanguage clears it. TextAssets separately probes every SystemLanguage once
 * and caches which files exist, and Load falls back to English when the stored name does not parse
 * or has no file. GetLocalizedTextAsset is the parser Load uses and accepts any TextAsset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ElriVex.Component.Localization
{
    /// <summary>
    /// Texts by key in the current language. Each language is a Resources text asset
    /// "Localization/&lt;SystemLanguage&gt;" of "key=value" lines ("#" starts a comment line, "\n"
    /// in a value is a line break). The chosen language is kept in PlayerPrefs; English is the
    /// default.
    /// </summary>
    public static class LocalizationManager
    {
        private const string Folder = "Localization/";
        private const string LanguagePref = "Localization.language";
        private static Dictionary<SystemLanguage, TextAsset> _textAssets;
        private static Dictionary<string, string> _values;
        private static SystemLanguage _language;

        /// <summary>
        /// Every language that has a file.
        /// </summary>
        public static Dictionary<SystemLanguage, TextAsset> TextAssets
        {
            get
            {
                if (_textAssets == null)
                {
                    _textAssets = new Dictionary<SystemLanguage, TextAsset>();
                    // Each enum value is tried once; a language whose asset is absent is simply
                    // left out, and the result is cached for good.
                    foreach (SystemLanguage language in Enum.GetValues(typeof(SystemLanguage)))
                    {
                        var asset = Resources.Load<TextAsset>(Folder + language);
                        if (asset != null)
                        {
                            _textAssets[language] = asset;
                        }
                    }
                }
                return _textAssets;
            }
        }

        public static SystemLanguage Language
        {
            get
            {
                // Load runs first, so the value is the language actually in use after any
                // fallback, not the raw stored name.
                Load();
                return _language;
            }
        }

        public static void SetLanguage(SystemLanguage language)
        {
            PlayerPrefs.SetString(LanguagePref, language.ToString());
            // Only the cache is cleared; the next lookup or Language read rebuilds it for the new
            // language.
            _values = null;
        }

        /// <summary>
        /// A missing key gives the key itself, so it shows on screen. Arguments fill {0}, {1}, ...
        /// </summary>
        public static string GetLocalizedValue(string key, params object[] args)
        {
            var value = GetLocalizedValueOrNull(key);
            if (value == null)
            {
                return key;
            }
            // Without arguments the text comes back unformatted, so literal braces survive; with
            // arguments "Level {0}" and 5 give "Level 5".
            return args == null || args.Length == 0 ? value : string.Format(CultureInfo.InvariantCulture, value, args);
        }

        public static string GetLocalizedValueOrNull(string key)
        {
            string value;
            // A null key returns null without loading anything.
            return key != null && Load().TryGetValue(key, out value) ? value : null;
        }

        public static Dictionary<string, string> GetLocalizedTextAsset(TextAsset asset)
        {
            var values = new Dictionary<string, string>();
            foreach (var line in asset.text.Split('\n'))
            {
                var separator = line.IndexOf('=');
                // Skips lines without '=' and lines whose key would be empty; "#" counts only as
                // the very first character.
                if (separator <= 0 || line.StartsWith("#"))
                {
                    continue;
                }
                // Split at the first '=', so values may contain '='; Trim also drops the '\r' of
                // CRLF lines, and a later duplicate key overwrites an earlier one.
                values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
            }
            return values;
        }

        private static Dictionary<string, string> Load()
        {
            if (_values == null)
            {
                SystemLanguage language;
                if (!Enum.TryParse(PlayerPrefs.GetString(LanguagePref, "English"), out language) || !TextAssets.ContainsKey(language))
                {
                    language = SystemLanguage.English;
                }
                TextAsset asset;
                _language = language;
                // If even English has no file, the map is empty and every key shows as itself.
                _values = TextAssets.TryGetValue(language, out asset) ? GetLocalizedTextAsset(asset) : new Dictionary<string, string>();
            }
            return _values;
        }
    }
}
