/*
 * Client-side authentication data built on AuthDataBase. It adds checks for the kind of login and
 * a factory for device logins.
 */
using System;
using Gen;
using Util;

namespace ElriVex.Command
{
    
    public class AuthData : AuthDataBase
    {
        
        public Boolean IsDevice()
        {
            return authType == AuthType.DEVICE;
        }

        public Boolean IsSocial()
        {
            // Only FACEBOOK and GOOGLE count as social, so every other type gives false.
            return authType == AuthType.FACEBOOK || authType == AuthType.GOOGLE;
        }

        public override String ToString()
        {
            return String.Format("AuthType: {0}, ProfileId: {1}, TokenId: {2}", authType, profileId, tokenId);
        }

        /// <summary>
        /// Uses the device identifier as profileId and leaves tokenId at its default.
        /// </summary>
        public static AuthData Device()
        {
            return new AuthData { authType = AuthType.DEVICE,
                profileId = Identifiers.deviceId };
        }
    }
}
