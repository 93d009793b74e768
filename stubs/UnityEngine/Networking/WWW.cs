// Stand-in for Unity's WWW (asset bundle downloads), Hash128 and Caching: real GET requests, no cache.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly HttpTransfer _transfer;

		private WWW(string url)
		{
			_transfer = new HttpTransfer(new HttpRequestMessage(HttpMethod.Get, url), 0);
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
		{
			return new WWW(url);
		}

		public override bool keepWaiting { get { return !_transfer.done; } }

		/// <summary>E.g. "404 Not Found"; null on success or while not done.</summary>
		public string error { get { return _transfer.done ? _transfer.error : null; } }

		/// <summary>Null while not done and when the server was never reached.</summary>
		public Dictionary<string, string> responseHeaders { get { return _transfer.done ? _transfer.headers : null; } }

		/// <summary>Null unless the body is an asset bundle (starts with the "UnityFS" signature).</summary>
		public AssetBundle assetBundle
		{
			get
			{
				var data = _transfer.done && _transfer.error == null ? _transfer.data : null;
				return data != null && data.Length >= 7 && Encoding.ASCII.GetString(data, 0, 7) == "UnityFS" ? new AssetBundle() : null;
			}
		}

		public void Dispose()
		{
		}
	}

	public struct Hash128
	{
		public static Hash128 Parse(string hashString)
		{
			return new Hash128();
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
	}
}
