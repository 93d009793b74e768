/*
 * Base class for login providers. Each bridge reports its auth type and owns a single AuthResult
 * that its coroutines fill in. WaitCallback clears that result, runs the given start call, and
 * waits until the result gets data, an error or a cancel. It then logs the outcome and yields the
 * result again so the caller's coroutine can read it.
 */
using System.Collections;
using ElriVex.Command;
using UnityEngine;

namespace ElriVex.Auth
{
    public abstract class AuthBridge
    {
        private readonly Gen.AuthType _authType;
        
        /// <summary>
        /// Every login attempt on a bridge reuses this one instance, and Setup clears it before
        /// each attempt.
        /// </summary>
        protected readonly AuthResult _result = new AuthResult();

        protected AuthBridge(Gen.AuthType authType)
        {
            _authType = authType;
        }

        public Gen.AuthType GetAuthType()
        {
            return _authType;
        }

        public AuthResult GetAuthResult()
        {
            return _result;
        }

        public virtual AuthData GetAuthData()
        {
            return _result.Data;
        }

        /// <summary>
        /// By default a bridge counts as logged in whenever GetAuthData returns non-null data.
        /// Subclasses can override this.
        /// </summary>
        public virtual bool IsLoggedIn()
        {
            return GetAuthData() != null;
        }

        protected IEnumerator WaitCallback(System.Action call)
        {
            _result.Setup();

            call();

            // AuthResult is a CustomYieldInstruction, so this suspends the coroutine until its
            // keepWaiting property becomes false.
            yield return _result;

            // A cancel also ends the wait. In that case Data and Error are both null, so the
            // warning branch runs.
            if (_result.Data != null)
            {
                Debug.Log("Callback success: " + _result.Data.profileId);
            }
            else
            {
                Debug.LogWarning("Callback error: " + _result.Error);
            }

            yield return _result;
        }

        public abstract FRegistrationInfo FillRegistrationInfo();

        public abstract IEnumerator RefreshAuthToken();

        public abstract IEnumerator TryLogin();

        public abstract IEnumerator SignOut();
    }
}
