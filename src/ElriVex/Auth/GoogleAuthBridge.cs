/*
 * Google login bridge that works through native Android code. The constructor registers a callback
 * object name and the method name "GoogleAuthCallback". TryLogin and RefreshAuthToken start the
 * native call inside WaitCallback. GoogleAuthCallback then sets a cancel, auth data or an error,
 * which ends that wait. SignOut only calls the native side and clears the result, without waiting
 * for a reply.
 */
using System.Collections;
using ElriVex.Auth.GoogleNative;
using ElriVex.Command;
using UnityEngine;

namespace ElriVex.Auth
{
    public class GoogleAuthBridge : AuthBridge
    {
        /// <summary>
        /// The Android implementation is created in every case, not chosen by platform.
        /// </summary>
        private readonly IGoogleAuth _googleAuth = new AndroidGoogleAuth();

        public GoogleAuthBridge(string objectName) : base(Gen.AuthType.GOOGLE)
        {
            // The object name comes from GoogleAuthController, whose method of the same name
            // forwards to GoogleAuthCallback here.
            _googleAuth.Init(objectName, "GoogleAuthCallback");
        }

        public override IEnumerator RefreshAuthToken()
        {
            yield return WaitCallback(_googleAuth.RefreshAuthToken);
        }

        public override IEnumerator TryLogin()
        {
            yield return WaitCallback(_googleAuth.StartSignIn);
        }

        public override IEnumerator SignOut()
        {
            _googleAuth.SignOut();
            _result.Setup();
            Debug.Log("Client is signed out from Google");
            yield return null;
        }

        /// <summary>
        /// As parsed here, a prefix before the first colon equal to "true" means the user
        /// cancelled, and everything after it must be "id,token". For example, "false:123,abc"
        /// gives profile id 123 and token abc.
        /// </summary>
        public void GoogleAuthCallback(string data)
        {
            Debug.Log("GoogleAuthCallback received");
            var colonIndex = data.IndexOf(":", System.StringComparison.Ordinal);
            if (colonIndex >= 0 && data.Substring(0, colonIndex) == "true")
            {
                _result.UserCanceled = true;
                return;
            }

            // Without a colon, colonIndex is -1, so the whole string is parsed as the payload.
            var authData = ParseAuthData(data.Substring(colonIndex + 1));
            if (authData != null)
            {
                Debug.Log("Client is authorized with Google: " + authData.profileId);
                _result.Data = authData;
            }
            else
            {
                _result.Error = "Wrong auth data";
            }
        }

        private static AuthData ParseAuthData(string googleAuthToken)
        {
            if (string.IsNullOrEmpty(googleAuthToken))
            {
                return null;
            }
            var split = googleAuthToken.Split(',');
            // Exactly two parts are required, so a token containing a comma yields more parts and
            // is rejected.
            if (split.Length == 2)
            {
                var id = split[0];
                var token = split[1];
                if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(token))
                {
                    Debug.LogWarning("Wrong Google auth data");
                    return null;
                }
                return new AuthData()
                {
                    authType = Gen.AuthType.GOOGLE,
                    profileId = id,
                    tokenId = token
                };
            }
            Debug.LogWarning("Wrong Google auth data");
            return null;
        }
        
        public override FRegistrationInfo FillRegistrationInfo()
        {
            return new FRegistrationInfo("gl");
        }
    }
}
