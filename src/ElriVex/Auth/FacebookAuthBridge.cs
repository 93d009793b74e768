/*
 * Facebook login bridge built on the Facebook Unity SDK. TryLogin runs StartSignIn inside
 * WaitCallback to request the public_profile and email permissions. HandleLoginFbResult then
 * records an error or a cancel. After a successful login it asks the Graph API for email, gender
 * and age range, and only then sets the auth data from the current access token, which ends the
 * wait. The three profile fields are kept for FillRegistrationInfo, and login state is read
 * straight from FB.IsLoggedIn.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using ElriVex.Command;
using UnityEngine;

namespace ElriVex.Auth
{
    public class FacebookAuthBridge : AuthBridge
    {
        /// <summary>
        /// Null until a Graph request completes. Set to "Unknown" when that request fails or the
        /// field is missing.
        /// </summary>
        private string _userEmail;
        private string _gender;
        private string _ageRange;

        public FacebookAuthBridge() : base(Gen.AuthType.FACEBOOK)
        {
        }

        public override IEnumerator RefreshAuthToken()
        {
            // Only rebuilds the auth data from the SDK's current access token, and only while the
            // SDK reports a login. Nothing is requested from Facebook.
            if (IsLoggedIn())
            {
                _result.Data = CreateFbAuthData();
            }

            yield return null;
        }

        public override bool IsLoggedIn()
        {
            // Login state follows the SDK, not whether the shared result holds data.
            return FB.IsLoggedIn;
        }

        public override IEnumerator TryLogin()
        {
            yield return WaitCallback(StartSignIn);
        }

        private void StartSignIn()
        {
            try
            {
                // The outcome arrives later through HandleLoginFbResult.
                FB.LogInWithReadPermissions(new List<string> {"public_profile", "email"}, HandleLoginFbResult);
            }
            catch (System.Exception e)
            {
                // A synchronous throw ends the WaitCallback wait at once, with the exception
                // message as the error.
                _result.Error = e.Message;
            }
        }

        public override IEnumerator SignOut()
        {
            FB.LogOut();
            // Clears the shared result, so GetAuthData returns null after sign-out.
            _result.Setup();
            const int timeout = 10;
            var start = Time.realtimeSinceStartup;
            // Waits until the SDK reports logged out, or until 10 seconds of real time have
            // passed, whichever comes first.
            yield return new WaitWhile(() => IsLoggedIn() && (Time.realtimeSinceStartup - start) < timeout);
            if (IsLoggedIn())
            {
                Debug.LogWarning("Can't sign out Facebook");
            }
            else
            {
                Debug.Log("Signed out facebook");
            }
        }

        private void HandleLoginFbResult(ILoginResult result)
        {
            // An error takes precedence over the login state.
            if (result.Error != null)
            {
                Debug.LogWarning(result.Error);
                _result.Error = result.Error;
            }
            else if (FB.IsLoggedIn)
            {
                // The auth data is set only at the end of this callback, whether the Graph request
                // succeeds or fails. The login wait therefore lasts until the request returns.
                FB.API("/me?fields=email,gender,age_range", HttpMethod.GET, graphResult =>
                {
                    if (!string.IsNullOrEmpty(graphResult.Error))
                    {
                        Debug.Log("could not get email address");
                        _userEmail = "Unknown";
                        _gender = "Unknown";
                        _ageRange = "Unknown";
                    }
                    else
                    {
                        if (graphResult.ResultDictionary.ContainsKey("email"))
                        {
                            _userEmail = graphResult.ResultDictionary["email"] as string;
                        }
                        else
                        {
                            _userEmail = "Unknown";
                        }

                        if (graphResult.ResultDictionary.ContainsKey("gender"))
                        {
                            _gender = graphResult.ResultDictionary["gender"] as string;
                        }
                        else
                        {
                            _gender = "Unknown";
                        }

                        if (graphResult.ResultDictionary.ContainsKey("age_range"))
                        {
                            // Worked example: min 18 and max 20 give "from 18 to 20", and only min
                            // 21 gives "from 21".
                            var ageRange = graphResult.ResultDictionary["age_range"] as Dictionary<string, object>;
                            if (ageRange.ContainsKey("min"))
                            {
                                _ageRange = "from " + ageRange["min"];
                            }

                            if (ageRange.ContainsKey("max"))
                            {
                                _ageRange += " to " + ageRange["max"];
                            }
                        }
                        else
                        {
                            _ageRange = "Unknown";
                        }
                    }

                    _result.Data = CreateFbAuthData();
                });
            }
            else
            {
                Debug.Log("User cancelled login");
                // No error and no login together count as the user cancelling, and this also ends
                // the wait.
                _result.UserCanceled = true;
            }
        }

        /// <summary>
        /// Reads the SDK's current access token at call time.
        /// </summary>
        private static AuthData CreateFbAuthData()
        {
            return new AuthData
            {
                authType = Gen.AuthType.FACEBOOK,
                profileId = AccessToken.CurrentAccessToken.UserId,
                tokenId = AccessToken.CurrentAccessToken.TokenString
            };
        }
        
        /// <summary>
        /// Replaces any profile field that was never filled with an empty string, for example when
        /// no Graph request has finished.
        /// </summary>
        public override FRegistrationInfo FillRegistrationInfo()
        {
            Debug.Log(
                $"RegistrationInfo: age={_ageRange}, email={_userEmail}, gender={_gender}, socialId={AccessToken.CurrentAccessToken.UserId}");

            return new FRegistrationInfo
            {
                age = _ageRange ?? string.Empty,
                email = _userEmail ?? string.Empty,
                gender = _gender ?? string.Empty,
                regType = "fb",
                socialId = AccessToken.CurrentAccessToken.UserId ?? string.Empty
            };
        }
    }
}
