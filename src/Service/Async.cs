/*
 * Sends a remote service call as an HTTP POST to the portal host and turns the reply into one
 * callback: success with the deserialized result cast to T, or failure with an FServiceError. The
 * constructor queues RpcCall on Handler. RpcCall builds and sends the request, handles a 401 by
 * logging in again and re-issuing the call as a new Async, and passes every other reply to
 * ProcessResponse, which sorts it by status code and body. Callbacks and retry settings live on
 * the instance and are read only after the response arrives, so setters chained onto the
 * constructor take effect.
 */
using System;
using System.Collections;
using System.Linq;
using ElriVex;
using ElriVex.Command;
using ElriVex.Component.Localization;
using ElriVex.Screens;
using ElriVex.Serializer;
using ElriVex.UI;
using UnityEngine;
using Util;
using Object = System.Object;

namespace Service
{
    public class Async<T>
    {
        /// <summary>
        /// Defaults to a no-op so the success branch can call it without a null check.
        /// </summary>
        private Action<T> _onSuccess = t => { };
        /// <summary>
        /// Null until OnFail or Silent is called; Fail tests it to decide whether to log the error
        /// itself.
        /// </summary>
        private Action<FServiceError> _onFail;
        private bool _needRetry;
        private int _maxRetries;
        /// <summary>
        /// Counts retries already spent on this instance and is never reset, so 5xx retries and
        /// TRY_AGAIN_LATER retries share one budget.
        /// </summary>
        private int _retriesDone;
        public Async(string service, string methodName, params Object[] args)
        {
            // Without an initialized SmartCoroutine nothing is queued, so no request is sent and
            // neither callback ever runs.
            if (!SmartCoroutine.Initialized())
            {
                Debug.Log("Skipping: " + service + "." + methodName + " because SmartCoroutine is not initialized");
                return;
            }

            // Handler runs queued calls one after another, so this call waits until any earlier
            // ones have finished.
            Handler.Process(RpcCall(service, methodName, args));
        }

        public Async<T> OnSuccess(Action<T> action)
        {
            _onSuccess = action;
            return this;
        }

        public Async<T> OnFail(Action<FServiceError> action)
        {
            _onFail = action;
            return this;
        }

        /// <summary>
        /// Allows up to times re-sends; for example, with times = 2 a call that fails three times
        /// in a row reaches the fail handler on the third failure.
        /// </summary>
        public Async<T> RetryOnTryAgainLaterError(int times)
        {
            _needRetry = true;
            _maxRetries = times;
            return this;
        }

        /// <summary>
        /// Replaces any handler set by OnFail with a no-op, and a later OnFail replaces it again;
        /// Fail still notifies listeners and logs its first warning.
        /// </summary>
        public Async<T> Silent()
        {
            _onFail = error => { };
            return this;
        }

        private IEnumerator RpcCall(string service, string method, Object[] args)
        {
            // Sent on every attempt, including retries, because retries re-enter this method.
            Services.NotifyAll(RequestStatus.START);
            // Auth calls skip the 401 re-login below and are treated differently in the protocol,
            // session and ban checks.
            bool isAuthRequest = service == "AuthService";
            // Waits until the portal host is known, since the request URL is built from it.
            yield return Options.MakePortalHostInitialized();
            
            PostRequest request = new PostRequest(Options.portalHost + "/serviceCall");
            request.AddField("service", service);
            request.AddField("method", method);
            request.AddBinaryData("args", SerializerContext.PORTAL.Serialize(args));
            request.AddHeader("Protocol-Version", SerializerContext.PORTAL.protocolVersion.ToString());
            request.AddHeader("Client-Version", Options.GetClientRevision());
            // Sent only once a portal id is known; ProcessResponse updates that id from the
            // dcportal response header.
            if (UserProfile.portalId != null)
            {
                request.AddHeader("dcportal", UserProfile.portalId);
            }
            yield return HttpClient.GetInstance().Execute(request);
            HttpResponse response = request.GetResponse();

            // A 401 on a non-auth call logs in again and then re-sends through a new Async that
            // carries the same callbacks and retry limit; this instance then ends without calling
            // either callback. A 401 on an auth call is processed like any other reply.
            if (!isAuthRequest && response.GetResponseCode() == 401)
            {//NOT AUTHORISED
                Debug.Log("Not authorised. Resending command.");
                GameContext.i.auth.Relogin(() =>
                {
                    Debug.Log("Resending command: " + service + "." + method + "(..)");
                    // The new instance starts with its own retry counter at zero.
                    Async<T> async = new Async<T>(service, method, args);
                    if(_onSuccess != null) async.OnSuccess(_onSuccess);
                    if(_onFail != null) async.OnFail(_onFail);
                    if(_needRetry) async.RetryOnTryAgainLaterError(_maxRetries);
                });
            }
            else
            {
                yield return ProcessResponse(service, method, args, response, isAuthRequest);
            }
        }

        /// <summary>
        /// The checks run in a fixed order and each one ends the coroutine: network error, 404,
        /// 502/503, other 5xx, protocol mismatch, missing auth session, deserialization, and
        /// finally 4xx versus success. The portal id is updated only for replies that get past the
        /// earlier checks.
        /// </summary>
        private IEnumerator ProcessResponse(string service, string method, Object[] args, HttpResponse response, bool isAuthRequest)
        {
            if (response.IsNetworkError())
            {
                Debug.LogWarning("Service call network error: " + response.GetError() + "; Service: " + service + "; Method: " + method + "; Args: " + ArrayToString(args));
                Fail(new FServiceError("NO_CONNECTION", 0));
                yield break;
            }
            
            long responseCode = response.GetResponseCode();
            if (responseCode == 404)//SERVICE DOWN
            {
                Debug.LogWarning("Service call error: " + response.GetError() + "; Service: " + service + "; Method: " + method + "; Args: " + ArrayToString(args));
                Fail(new FServiceError("SERVER_DOWN", responseCode));
                yield break;
            }
            
            // Tested before the general 5xx check, so maintenance replies fail at once and are
            // never retried.
            if (responseCode == 502 || responseCode == 503)//SERVER MAINTENANCE
            {
                Debug.LogWarning("Service call error 50x: " + response.GetError() + "; Service: " + service + "; Method: " + method + "; Args: " + ArrayToString(args));
                Fail(new FServiceError("SERVER_MAINTENANCE", responseCode));
                yield break;
            }
            
            if (responseCode >= 500)//SERVER ERROR
            {
                Debug.LogWarning("Server error: " + responseCode + "; Error message: " + response.GetError() + "; Service: " + service + "; Method: " + method + "; Args: " + ArrayToString(args));
                // shouldRetry spends one retry; the retry runs nested inside this coroutine, so
                // the outcome of the new attempt is what reaches the callbacks.
                if (shouldRetry())
                {
                    Debug.LogWarning("Retrying...");
                    yield return RpcCall(service, method, args);
                }
                else
                {
                    // Silent here only suppresses the fallback log when no OnFail handler is set.
                    Fail(new FServiceError("TRY_AGAIN_LATER"), true);
                }
                yield break;
            }
            
            string protocolVersion = response.GetHeader("Protocol-Version");
            // A missing Protocol-Version header alone never counts as a mismatch; only a 409 or a
            // differing header does, and a 401 with a differing header is left to the later
            // checks.
            if (responseCode == 409 || (protocolVersion != null && !SerializerContext.PORTAL.protocolVersion.ToString().Equals(protocolVersion) && responseCode != 401))
            {//PROTOCOL MISMATCH OR REVISION MISMATCH
                // Non-auth callers are sent back to the login screen; during auth the loading
                // screen shows the error instead, if one exists.
                if (!isAuthRequest)
                {
                    GameContext.i.auth.ShowLoginScreen();
                }
                else
                {
                    LoadingScreen loadingScreen = GameContext.i.LoadingScreen;
                    if(loadingScreen != null) loadingScreen.ShowError("key.error.protocol_version_mismatch");
                }
                ToastDialog.Show(LocalizationManager.GetLocalizedValue("key.error.update_application"), () =>
                {
                    Application.OpenURL("market://details?id=net.dalnotro.DraconiusGO");
                });
                Fail(new FServiceError("PROTOCOL_MISMATCH", responseCode), true);
                yield break;
            }
            
            if (isAuthRequest)
            {
                // An auth reply without a session cookie ends the call with no callback and no
                // success or fail notification.
                string sessionId = HttpClient.GetInstance().GetCookie("JSESSIONID");
                if (string.IsNullOrEmpty(sessionId))
                {//NO SESSION ID
                    Debug.LogWarning("No session id");
                    yield break;
                }
            }
            
            string newPortalId = response.GetHeader("dcportal");
            // An empty or missing header leaves the stored id unchanged; a new id also
            // reconfigures the error reporter.
            if (!string.IsNullOrEmpty(newPortalId) && UserProfile.portalId != newPortalId)
            {
                Debug.Log("Portal id changed from '"+UserProfile.portalId+"' to '"+newPortalId+"'");
                UserProfile.portalId = newPortalId;
                ErrorReporter.Instance.Setup(Options.portalHost, UserProfile.portalId, UserProfile.userInfo.userId);
            }
            
            Object result;
            try
            {
                byte[] data = response.GetData();
                // An empty or absent body gives a null result, which the success branch passes on
                // as (T)null.
                result = data != null && data.Length > 0 ? SerializerContext.PORTAL.Deserialize(data) : null;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Response processing failed: " + e.Message + "; Service: " + service + "; Method: " + method + "; Args: " + ArrayToString(args) + "\n" + e.StackTrace);
                Debug.LogException(e);
                // A body that cannot be deserialized fails the call with the status code.
                Fail(new FServiceError("RESPONSE_CODE", responseCode, e.Message));
                yield break;
            }
            
            if (responseCode >= 400)
            {//SERVER CODE ERROR
                Debug.LogWarning("Service error: " + responseCode + "; Error message: " + response.GetError() + "; Service: " + service + "; Method: " + method + "; Args: " + ArrayToString(args));
                FServiceError serviceError = result as FServiceError;
                // Only an FServiceError body whose cause is TRY_AGAIN_LATER is retried;
                // shouldRetry is evaluated last, so other errors do not use up a retry.
                if (serviceError != null && serviceError.cause == "TRY_AGAIN_LATER" && shouldRetry())
                {
                    Debug.LogWarning("Retrying...");
                    yield return RpcCall(service, method, args);
                }
                else
                {
                    ServerCodeError(responseCode, response.GetError(), result, isAuthRequest);
                }
            }
            else
            {//OK
                _onSuccess((T)result);
                // Listeners are notified of success only after the callback returns.
                Services.NotifyAll(RequestStatus.SUCCESS);
            }
            yield break;
        }

        /// <summary>
        /// Formats args for log lines; for example {1, null, "a"} becomes "{1,null,a}", and a null
        /// array gives "null".
        /// </summary>
        private Object ArrayToString(Object[] values)
        {
            if (values != null)
            {
                return "{" + string.Join(",",(from x in values select (x != null ? x.ToString() : "null")).ToArray()) + "}";
            }
            return "null";
        }

        /// <summary>
        /// Turns a 4xx reply into a failure: an FServiceError body is handled by its cause, and any
        /// other body becomes a RESPONSE_CODE error carrying the HTTP error text.
        /// </summary>
        private void ServerCodeError(long responseCode, string errorText, object result, bool authRequest)
        {
            FServiceError error = result as FServiceError;
            if (error != null)
            {
                if (error.cause == "SESSION_GONE")
                {
                    // The toast is given ShowLoginScreen as its callback, and the failure is
                    // marked silent because the toast already shows the message.
                    ToastDialog.Show(error.GetLocalizedMessage(), GameContext.i.auth.ShowLoginScreen);
                    Fail(error, true);
                }
                else if (error.cause == "USER_BANNED")
                {
                    // Looks up a ban message specific to args[0] (for example, argument X gives
                    // key ...USER_BANNED.X) and falls back to the generic ban message when that
                    // key has no value.
                    string localizedBanMessage = LocalizationManager.GetLocalizedValueOrNull("key.ServiceException.Cause.USER_BANNED."+ error.args[0]) ?? LocalizationManager.GetLocalizedValue("key.ServiceException.Cause.USER_BANNED");
                    if (!authRequest)
                    {
                        ToastDialog.Show(localizedBanMessage, GameContext.i.auth.ShowLoginScreen);
                    }
                    else
                    {
                        FadeNotification.ShowError(localizedBanMessage);
                    }
                    Fail(error, true);
                }
                else
                {
                    // Only this cause gets a visible notification, and the failure that follows is
                    // not silent.
                    if (error.cause == "TOO_HIGH_SPEED_FOR_USE")
                    {
                        FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.ServiceException.Cause.TOO_HIGH_SPEED_FOR_USE"));
                    }
                    Fail(error);
                }
            }
            else
            {
                Fail(new FServiceError("RESPONSE_CODE", responseCode, errorText));
            }
        }

        /// <summary>
        /// Every failure notifies FAIL and logs once; silent matters only when no OnFail handler
        /// exists, and then it suppresses the second warning.
        /// </summary>
        private void Fail(FServiceError error, bool silent = false)
        {
            Services.NotifyAll(RequestStatus.FAIL);
            Util.Log.Warn("Async fail: "+error.GetLocalizedMessage());
            if (_onFail != null)
            {
                _onFail(error);
            }
            else if (!silent)
            {
                Util.Log.Warn(error.GetLocalizedMessage());
            }
        }

        private bool shouldRetry()
        {
            // Increments the counter as a side effect, so call it only when a retry will actually
            // follow.
            if (_needRetry && _retriesDone < _maxRetries)
            {
                _retriesDone ++;
                return true;
            }
            return false;
        }
    }
}
