// Stand-in for the Facebook SDK (Facebook.Unity): signs in the identity the host sets in FB.HostIdentity; cancels when none is set.
// The access token is kept on the device across starts, until sign-out.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IGraphResult : IResult { }

	internal sealed class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
	}

	public class AccessToken
	{
		/// <summary>Kept on the device across starts, as the SDK keeps it.</summary>
		public static AccessToken CurrentAccessToken
		{
			get { return Device.Kept("facebookUser") == null ? null : new AccessToken { UserId = Device.Kept("facebookUser"), TokenString = Device.Kept("facebookToken") }; }
			internal set
			{
				Device.Keep("facebookUser", value == null ? null : value.UserId);
				Device.Keep("facebookToken", value == null ? null : value.TokenString);
			}
		}
		public string UserId { get; internal set; }
		public string TokenString { get; internal set; }
	}

	/// <summary>A Facebook account as the host (a test or the Player) offers it; null fields are absent from /me.</summary>
	public class FacebookIdentity
	{
		public string userId, token, email, gender;
		public int? ageMin, ageMax;
	}

	public static class FB
	{
		/// <summary>Who signs in on LogInWithReadPermissions; null makes the login a cancellation.</summary>
		public static FacebookIdentity HostIdentity;
		private static FacebookIdentity _user;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			_user = HostIdentity;
			AccessToken.CurrentAccessToken = _user == null ? null : new AccessToken { UserId = _user.userId, TokenString = _user.token };
			callback(new Result());
		}

		public static void LogOut() { _user = null; AccessToken.CurrentAccessToken = null; }

		/// <summary>Answers any query as "/me": the signed-in identity's email, gender and age_range.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			if (_user == null)
			{
				callback(new Result { Error = "not logged in" });
				return;
			}
			var me = new Dictionary<string, object> { { "id", _user.userId } };
			if (_user.email != null) me["email"] = _user.email;
			if (_user.gender != null) me["gender"] = _user.gender;
			if (_user.ageMin != null || _user.ageMax != null)
			{
				var range = new Dictionary<string, object>();
				if (_user.ageMin != null) range["min"] = (long)_user.ageMin;
				if (_user.ageMax != null) range["max"] = (long)_user.ageMax;
				me["age_range"] = range;
			}
			callback(new Result { ResultDictionary = me });
		}

		public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters) { }
	}
}
