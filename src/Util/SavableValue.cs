/*
 * Wraps one PlayerPrefs key. Any value is stored as an invariant-culture string and converted back
 * to T on every read.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// A value kept in PlayerPrefs under key; reads give defaultValue until something is stored.
    /// </summary>
    public class SavableValue<T>
    {
        private readonly string _key;
        private readonly T _defaultValue;

        public SavableValue(string key, T defaultValue)
        {
            _key = key;
            _defaultValue = defaultValue;
        }

        public T Value
        {
            get
            {
                // Every read goes to PlayerPrefs and converts again. Convert.ChangeType needs a
                // convertible T, and a stored string that does not parse for T, such as "abc" for
                // int, throws.
                return PlayerPrefs.HasKey(_key)
                    ? (T)Convert.ChangeType(PlayerPrefs.GetString(_key), typeof(T), CultureInfo.InvariantCulture)
                    : _defaultValue;
            }
            set
            {
                // Invariant culture keeps numbers such as 1.5 in one form across device locales,
                // so a later read parses them back.
                PlayerPrefs.SetString(_key, Convert.ToString(value, CultureInfo.InvariantCulture));
                // Saving after every set writes to disk right away instead of waiting for the
                // application to quit.
                PlayerPrefs.Save();
            }
        }
    }
}
