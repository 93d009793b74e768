/*
 * Sends form POST requests from a Unity coroutine and keeps a cookie jar shared by every request
 * made through one HttpClient instance. Execute attaches the stored cookies and the request's own
 * headers, waits for the send, merges any Set-Cookie values back into the jar, and then stores an
 * HttpResponse on the PostRequest. The caller builds a PostRequest, runs Execute as a coroutine,
 * and reads GetResponse only after the coroutine finishes, because until then the response is
 * null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using System.Text.RegularExpressions;

namespace Service
{
    public class HttpClient
    {
        /// <summary>
        /// Created on the first GetInstance call. The constructor is public, so other instances can
        /// exist, and each of them has its own cookie jar.
        /// </summary>
        private static HttpClient _instance;
        /// <summary>
        /// Holds cookie name/value pairs that are sent with later requests. It can also hold
        /// entries such as "expires" or "path", because the response parsing stores every
        /// single-"=" piece it finds.
        /// </summary>
        private readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();

        public HttpClient()
        {
        }

        public static HttpClient GetInstance()
        {
            return _instance ?? (_instance = new HttpClient());
        }

        public IEnumerator Execute(PostRequest request)
        {
            var unityRequest = UnityWebRequest.Post(request._uri, request._form);
            // The timeout is 20 seconds.
            unityRequest.timeout = 20;
            if (_cookies.Count > 0)
            {
                // The pairs are joined with ";" and no space, so {sid: abc, lang: en} is sent as
                // "sid=abc;lang=en".
                var cookies = string.Join(";", _cookies.Select(kv => kv.Key + "=" + kv.Value).ToArray());
                unityRequest.SetRequestHeader("Cookie", cookies);
            }
            // These headers are set after the Cookie header.
            foreach (var it in request._requestHeaders)
            {
                unityRequest.SetRequestHeader(it.Key, it.Value);
            }
            yield return unityRequest.Send();

            var cookieHeader = unityRequest.GetResponseHeader("Set-Cookie");
            if (cookieHeader != null)
            {
                // Removes "HttpOnly," and "HttpOnly;" so the flag does not become a stray piece
                // when the header is split below.
                cookieHeader = new Regex(@"HttpOnly[,;]").Replace(cookieHeader, string.Empty);

                // An expires date contains a comma, so it is taken out before the header is split
                // on ",". Only the first match is stored, but Replace removes every match.
                var expiresRx = new Regex(@"expires=([^;]{4,});");
                var match = expiresRx.Match(cookieHeader);
                if (match.Success && match.Groups.Count > 1)
                {
                    _cookies["expires"] = match.Groups[1].Value;
                    cookieHeader = expiresRx.Replace(cookieHeader, string.Empty);
                }

                // Splits on "," and then on ";". For example, "sid=abc; path=/; HttpOnly, lang=en"
                // yields sid=abc, path=/ and lang=en, and each of these is stored.
                var headerValues = cookieHeader.Split(',');
                var values = headerValues.SelectMany(v => v.Split(';')).ToList();

                foreach (var valuePair in values)
                {
                    var cookieKeyValArray = valuePair.Trim().Split('=');
                    // Pieces with no "=" or with more than one "=" are skipped, so a value that
                    // itself contains "=" is not stored.
                    if (cookieKeyValArray.Length == 2)
                    {
                        _cookies[cookieKeyValArray[0]] = cookieKeyValArray[1];
                    }
                }
            }

            request._response = new HttpResponse(
                unityRequest.isNetworkError,
                unityRequest.responseCode,
                unityRequest.downloadHandler.data,
                unityRequest.GetResponseHeaders(),
                unityRequest.error
            );
        } 

        /// <summary>
        /// Returns null when the name has never been received.
        /// </summary>
        public string GetCookie(string name)
        {
            string value;
            return _cookies.TryGetValue(name, out value) ? value : null;
        }
    }

    public class PostRequest
    {
        internal readonly string _uri;
        internal readonly WWWForm _form;
        internal HttpResponse _response;
        /// <summary>
        /// AddHeader with an existing name replaces the earlier value.
        /// </summary>
        internal readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>();

        public PostRequest(string uri)
        {
            _uri = uri;
            _form = new WWWForm();
        }

        public void AddField(string fieldName, string value)
        {
            _form.AddField(fieldName, value);
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            _form.AddBinaryData(fieldName, contents);
        }

        public void AddHeader(string name, string value)
        {
            _requestHeaders[name] = value;
        }

        /// <summary>
        /// Stays null until HttpClient.Execute has completed for this request.
        /// </summary>
        public HttpResponse GetResponse()
        {
            return _response;
        }
    }

    public class HttpResponse {
        private readonly bool _isNetworkError;
        private readonly long _responseCode;
        private readonly byte[] _data;
        private readonly Dictionary<string, string> _responseHeaders;
        private readonly string _error;

        public HttpResponse(bool isNetworkError, long responseCode, byte[] data, Dictionary<string, string> responseHeaders, string error)
        {
            _isNetworkError = isNetworkError;
            _responseCode = responseCode;
            _data = data;
            _responseHeaders = responseHeaders;
            _error = error;
        }

        public bool IsNetworkError()
        {
            return _isNetworkError;
        }

        public long GetResponseCode()
        {
            return _responseCode;
        }

        public byte[] GetData()
        {
            return _data;
        }

        public string GetHeader(string name)
        {
            string value;
            // Returns null when the header dictionary is null or has no entry with this name.
            return _responseHeaders != null && _responseHeaders.TryGetValue(name, out value) ? value : null;
        }

        public string GetError()
        {
            return _error;
        }
    }
}
