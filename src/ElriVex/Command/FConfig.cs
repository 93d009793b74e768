/*
 * Stores the server configuration and remembers the offset between the server clock and the local
 * clock. It also clears the map cache whenever the received map version differs from the saved
 * one.
 */
using System;
using Gen;
using UnityEngine;
using Object = System.Object;

namespace ElriVex.Command
{
    public class FConfig : FConfigBase
    {
        const String MAP_VERSION_PREF = "MAP_VERSION_PREF";
        private long _timeDiff;

        public override void Handle()
        {
            // For example, serverTime 1,000,000 ms at 10 s since startup stores 990,000, so
            // CurrentServerTime at 15 s returns 1,005,000.
            _timeDiff = (long) (serverTime - Time.realtimeSinceStartup * 1000.0);
            UserProfile.config = this;

            // PlayerPrefs.GetInt returns 0 when the key is unset, so a first run with a nonzero
            // mapVersion also clears the cache.
            if (mapVersion != PlayerPrefs.GetInt(MAP_VERSION_PREF)) {
                GoMap.GOMap.ClearCache();
                PlayerPrefs.SetInt(MAP_VERSION_PREF, mapVersion);
                PlayerPrefs.Save();
            }
        }

        public long CurrentServerTime()
        {
            return (long) (_timeDiff + Time.realtimeSinceStartup * 1000.0);
        }
    }
}
