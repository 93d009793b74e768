/*
 * Saves the last used login provider as its enum name under one PlayerPrefs key, and reads it back
 * with DEVICE as the fallback.
 */
using UnityEngine;

namespace ElriVex.Auth
{
    public class AuthPrefs
    {
        /*
         * Stored auth type in PlayerPrefs
         */
        private const string AuthTypeKey = "authType";

        public static Gen.AuthType GetCurrentAuthType()
        {
            var lastAuthType = PlayerPrefs.GetString(AuthTypeKey);
            if (lastAuthType == null)
            {
                return Gen.AuthType.DEVICE;
            }

            try
            {
                // Parsing ignores case. Any stored text that does not name an AuthType member
                // lands in the catch and returns DEVICE.
                return (Gen.AuthType) System.Enum.Parse(typeof(Gen.AuthType), lastAuthType, true);
            }
            catch (System.Exception)
            {
                Util.Log.WarnMobile("Can't parse AuthType: {0}", lastAuthType);
                return Gen.AuthType.DEVICE;
            }
        }

        public static void SetCurrentAuthType(Gen.AuthType authType)
        {
            PlayerPrefs.SetString(AuthTypeKey, authType.ToString());
            // Save writes the preference to disk straight away instead of waiting until the
            // application quits.
            PlayerPrefs.Save();
        }
    }
}
