using System;
using System.Collections;
using ElriVex.Auth;
using ElriVex.Command;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using Service;
using UnityEngine;

namespace ElriVex.Component.Infrastructure
{
    /// <summary>
    /// Signs in through the bridge of the last used provider (AuthPrefs), finds the account of
    /// that identity and enters the world with it; the login screen covers every other case.
    /// </summary>
    public class AuthController : MonoBehaviour
    {
        private const int Retries = 3;

        private DeviceAuthBridge _device;
        private FacebookAuthBridge _facebook;
        private GoogleAuthController _google;
        private AuthBridge _bridge;
        private bool _locationStarted;

        void Awake()
        {
            _device = new DeviceAuthBridge();
            _facebook = new FacebookAuthBridge();
        }

        /// <summary>
        /// Chosen on first use, when the scene's GoogleAuthController has woken.
        /// </summary>
        private AuthBridge Bridge
        {
            get { return _bridge ?? (_bridge = GetBridge(AuthPrefs.GetCurrentAuthType())); }
        }

        private AuthBridge GetBridge(AuthType type)
        {
            if (type == AuthType.FACEBOOK)
            {
                return _facebook;
            }
            if (type != AuthType.GOOGLE)
            {
                return _device;
            }
            if (_google == null)
            {
                _google = FindObjectOfType<GoogleAuthController>();
                if (_google == null)
                {
                    _google = gameObject.AddComponent<GoogleAuthController>();
                }
            }
            return _google.GetBridge();
        }

        private void Use(AuthBridge bridge)
        {
            _bridge = bridge;
            AuthPrefs.SetCurrentAuthType(bridge.GetAuthType());
        }

        public AuthData GetCurrentAuthData()
        {
            return Bridge.GetAuthData();
        }

        /// <summary>
        /// Pauses the game while the Facebook SDK covers it.
        /// </summary>
        public void OnHideUnity(bool isGameShown)
        {
            Time.timeScale = isGameShown ? 1 : 0;
        }

        /// <summary>
        /// The DEV auth type always stops at the login screen to choose an account there.
        /// </summary>
        public void TrySignInSilentlyWithRetry()
        {
            if (AuthPrefs.GetCurrentAuthType() == AuthType.DEV)
            {
                ShowLoginScreen();
                return;
            }
            StartCoroutine(SignIn(EnterGame));
        }

        /// <summary>
        /// Called on a 401: a new session for the same account, then onRelogin resends the call.
        /// </summary>
        public void Relogin(Action onRelogin)
        {
            StartCoroutine(SignIn(account => Enter(account, onRelogin)));
        }

        /// <summary>
        /// Without an identity or an account, or when the server fails, the login screen is shown.
        /// </summary>
        private IEnumerator SignIn(Action<FAuthData> onAccount)
        {
            yield return Bridge.RefreshAuthToken();
            if (Bridge.GetAuthData() == null)
            {
                ShowLoginScreen();
                yield break;
            }
            FindAccount().OnSuccess(account =>
            {
                if (account != null)
                {
                    onAccount(account);
                }
                else
                {
                    ShowLoginScreen();
                }
            }).OnFail(error => ShowLoginScreen());
        }

        private Async<FAuthData> FindAccount()
        {
            return Services.auth.FindAccount(GetCurrentAuthData()).RetryOnTryAgainLaterError(Retries);
        }

        /// <summary>
        /// The identity's account (or none, for a new one) is shown by nickname, or on the
        /// developer panel for DEV.
        /// </summary>
        public void ShowLoginScreen()
        {
            GameContext.i.ShowScreen(Prefabs.screen.login);
            if (GetCurrentAuthData() == null)
            {
                return;
            }
            FindAccount().OnSuccess(account =>
            {
                var login = GameContext.i.LoginController;
                if (login == null)
                {
                    return;
                }
                if (AuthPrefs.GetCurrentAuthType() == AuthType.DEV)
                {
                    login.ShowDevSignIn(account);
                }
                else
                {
                    login.ShowCurrentNickname(account);
                }
            }).OnFail(FadeNotification.ShowError);
        }

        public void ShowLoginScreenAfterLogout(Action onReady)
        {
            ShowLoginScreen();
            onReady();
        }

        public void EnterGame(FAuthData account)
        {
            Enter(account, ShowWorld);
        }

        private void Enter(FAuthData account, Action onEntered)
        {
            Services.auth.EnterGame(account.info.userId).RetryOnTryAgainLaterError(Retries)
                .OnSuccess(update =>
                {
                    UserProfile.userInfo = (FUserInfo) update.FindFirst(typeof(FUserInfo));
                    ((FConfig) update.FindFirst(typeof(FConfig))).Handle();
                    onEntered();
                })
                .OnFail(error =>
                {
                    FadeNotification.ShowError(error);
                    ShowLoginScreen();
                });
        }

        /// <summary>
        /// The location polling starts once, after the world screen exists.
        /// </summary>
        private void ShowWorld()
        {
            GameContext.i.ShowWorldScreen();
            if (!_locationStarted)
            {
                _locationStarted = true;
                GameContext.i.locationManager.StartService();
            }
        }

        /// <summary>
        /// Registers the current identity; the login screen calls it after the nickname is valid.
        /// </summary>
        public void SignUp(string nickname)
        {
            Services.auth.SignUp(Bridge.FillRegistrationInfo(), nickname)
                .OnSuccess(EnterGame)
                .OnFail(FadeNotification.ShowError);
        }

        public void DevSignIn(string login, bool create)
        {
            Services.auth.DevSignIn(login, create)
                .OnSuccess(EnterGame)
                .OnFail(FadeNotification.ShowError);
        }

        public void FacebookSignIn(Action onDone)
        {
            StartCoroutine(SocialSignIn(_facebook, onDone));
        }

        public void GoogleSignIn(Action onDone)
        {
            StartCoroutine(SocialSignIn(GetBridge(AuthType.GOOGLE), onDone));
        }

        /// <summary>
        /// A known social account enters at once; otherwise the login screen asks for a nickname.
        /// </summary>
        private IEnumerator SocialSignIn(AuthBridge bridge, Action onDone)
        {
            yield return bridge.TryLogin();
            if (bridge.GetAuthData() != null)
            {
                Use(bridge);
                FindAccount().OnSuccess(account =>
                {
                    if (account != null)
                    {
                        EnterGame(account);
                    }
                }).OnFail(FadeNotification.ShowError);
            }
            onDone();
        }

        public void FacebookLink(Action onDone)
        {
            StartCoroutine(Link(_facebook, onDone));
        }

        public void GoogleLink(Action onDone)
        {
            StartCoroutine(Link(GetBridge(AuthType.GOOGLE), onDone));
        }

        /// <summary>
        /// Adds the social identity to the account in play; a refused link signs it out again.
        /// </summary>
        private IEnumerator Link(AuthBridge bridge, Action onDone)
        {
            yield return bridge.TryLogin();
            if (bridge.GetAuthData() == null)
            {
                onDone();
                yield break;
            }
            Services.auth.Link(bridge.GetAuthData())
                .OnSuccess(result =>
                {
                    Use(bridge);
                    onDone();
                })
                .OnFail(error =>
                {
                    FadeNotification.ShowError(error);
                    StartCoroutine(bridge.SignOut());
                    onDone();
                });
        }

        /// <summary>
        /// Back to the device identity.
        /// </summary>
        public void SignOutSocial(Action onDone)
        {
            StartCoroutine(SignOut(onDone));
        }

        private IEnumerator SignOut(Action onDone)
        {
            yield return Bridge.SignOut();
            Use(_device);
            onDone();
        }
    }
}
