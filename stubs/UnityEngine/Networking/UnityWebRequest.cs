// Stand-in for Unity's UnityWebRequest: real HTTP requests through System.Net.Http.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest
	{
		private readonly HttpRequestMessage _request;
		private HttpTransfer _transfer;
		public int timeout;
		public readonly DownloadHandler downloadHandler = new DownloadHandler();

		private UnityWebRequest(HttpRequestMessage request)
		{
			_request = request;
		}

		public static UnityWebRequest Post(string uri, WWWForm form)
		{
			var request = new UnityWebRequest(new HttpRequestMessage(HttpMethod.Post, uri));
			request._request.Content = form.ToContent();
			return request;
		}

		public void SetRequestHeader(string name, string value)
		{
			_request.Headers.Remove(name);
			_request.Headers.TryAddWithoutValidation(name, value);
		}

		/// <summary>
		/// In this stub, sending the same request again does not throw as Unity does: the already
		/// used request fails on the background task and comes back as a network error.
		/// </summary>
		public UnityWebRequestAsyncOperation Send()
		{
			_transfer = downloadHandler.transfer = new HttpTransfer(_request, timeout);
			return new UnityWebRequestAsyncOperation(_transfer);
		}

		private HttpTransfer Result { get { return _transfer != null && _transfer.done ? _transfer : null; } }

		public long responseCode { get { return Result == null ? 0 : Result.code; } }

		public bool isNetworkError { get { return Result != null && Result.networkError != null; } }

		public string error { get { return Result == null ? null : Result.error; } }

		public string GetResponseHeader(string name)
		{
			string value;
			return Result != null && Result.headers != null && Result.headers.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>Null when no response came in. Repeated headers (Set-Cookie) are joined with ", ".</summary>
		public Dictionary<string, string> GetResponseHeaders()
		{
			return Result == null ? null : Result.headers;
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		private readonly HttpTransfer _transfer;

		internal UnityWebRequestAsyncOperation(HttpTransfer transfer)
		{
			_transfer = transfer;
		}

		public override bool isDone { get { return _transfer.done; } }
	}

	public class DownloadHandler
	{
		internal HttpTransfer transfer;

		public byte[] data { get { return transfer != null && transfer.done ? transfer.data : null; } }
	}

	/// <summary>One request run on a background task; done once the response (or failure) is in.</summary>
	internal sealed class HttpTransfer
	{
		private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
		internal volatile bool done;
		internal long code;
		internal string reason;
		internal Dictionary<string, string> headers;
		internal byte[] data;
		internal string networkError;

		/// <param name="timeout">Seconds; 0 waits for ever.</param>
		internal HttpTransfer(HttpRequestMessage request, int timeout)
		{
			Task.Run(() => Run(request, timeout));
		}

		internal string error { get { return networkError ?? (code >= 400 ? code + " " + reason : null); } }

		private async Task Run(HttpRequestMessage request, int timeout)
		{
			using (request)
			using (var cancel = new CancellationTokenSource())
			{
				if (timeout > 0)
					cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
				try
				{
					using (var response = await Client.SendAsync(request, cancel.Token))
					{
						var received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						foreach (var header in response.Headers)
							received[header.Key] = string.Join(", ", header.Value);
						foreach (var header in response.Content.Headers)
							received[header.Key] = string.Join(", ", header.Value);
						data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
						code = (long) response.StatusCode;
						reason = response.ReasonPhrase;
						headers = received;
					}
				}
				catch (Exception e)
				{
					networkError = e is OperationCanceledException ? "Request timeout" : e.Message;
				}
				done = true;
			}
		}
	}
}
