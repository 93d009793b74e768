using System;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// The device id: made once per installation and kept in PlayerPrefs.
    /// </summary>
    public static class Identifiers
    {
        private const string DeviceIdKey = "Identifiers.deviceId";

        public static string deviceId { get; private set; }

        /// <summary>
        /// Runs onReady once deviceId is known; here that is at once, for every caller.
        /// </summary>
        public static void Initialize(Action onReady)
        {
            deviceId = PlayerPrefs.GetString(DeviceIdKey, null);
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(DeviceIdKey, deviceId);
                PlayerPrefs.Save();
            }
            onReady();
        }
    }
}
