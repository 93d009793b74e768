/*
 * Drives the service layer's Async calls against a local HTTP server and checks how each failure
 * is classified, which failures are retried, and what the game shows or does afterwards. Covered
 * are the protocol-mismatch prompt, the session-ended and ban notices that lead back to the login
 * screen, the sign-in again after a 401, and the silent sign-in on restart. On construction
 * Loopback points Options.portalHost at itself, queues replies per "Service.Method" and counts the
 * requests that arrive. Each test therefore queues replies, fires a call, and compares the call's
 * outcome and the server's request count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ElriVex.Command;
using ElriVex.Serializer;
using Service;
using UnityEngine;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>
	/// A server made in the test: answers each call with the next reply queued for it ("Service.Method"), else 200
	/// with an empty body; each request is served on its own thread and noted on arrival. The game's calls go to it.
	/// </summary>
	internal sealed class Loopback : IDisposable
	{
		/// <summary>
		/// The defaults give a 200 with an empty body, the current protocol version and a session
		/// cookie, so a case sets only the fields it changes.
		/// </summary>
		internal sealed class Reply
		{
			public int status = 200;
			/// <summary>Serialized as the server does; bytes are sent as they are.</summary>
			public object body;
			/// <summary>
			/// Null sends PORTAL's own protocolVersion; any other text is sent as given, which is
			/// how a mismatching server is played.
			/// </summary>
			public string protocol;
			public bool cookie = true;
			/// <summary>The answer waits until this is set.</summary>
			public ManualResetEventSlim hold;
		}

		private readonly HttpListener _listener = new HttpListener();
		/// <summary>
		/// Both the reply queues and the call log are guarded by locking _calls, because requests
		/// are served on pool threads while the test thread queues replies and counts calls.
		/// </summary>
		private readonly Dictionary<string, Queue<Reply>> _replies = new Dictionary<string, Queue<Reply>>();
		private readonly List<string> _calls = new List<string>();

		/// <summary>
		/// FreeUrl releases the port again before the listener claims it, so the listener takes a
		/// port that was free a moment earlier.
		/// </summary>
		public readonly string Url = FreeUrl();

		public Loopback()
		{
			_listener.Prefixes.Add(Url + "/");
			_listener.Start();
			new Thread(Loop) { IsBackground = true }.Start();
			// Every service call made after this goes to this server until a test or another
			// Loopback changes portalHost.
			Options.portalHost = Url;
		}

		/// <summary>An address where nothing listens.</summary>
		public static string FreeUrl()
		{
			// Port 0 lets the system pick a free port. Stopping the listener right away leaves
			// that address with nothing listening, which is how the NO_CONNECTION case is reached.
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint) free.LocalEndpoint).Port;
			free.Stop();
			return "http://127.0.0.1:" + port;
		}

		public void Answer(string call, params Reply[] replies)
		{
			// Replaces any replies still queued for this call rather than adding to them.
			lock (_calls)
				_replies[call] = new Queue<Reply>(replies);
		}

		public int Calls(string call)
		{
			lock (_calls)
				return _calls.Count(c => c == call);
		}

		private void Loop()
		{
			while (true)
			{
				HttpListenerContext context;
				// GetContext throws once Dispose closes the listener; catching that ends the loop
				// and its background thread.
				try { context = _listener.GetContext(); }
				catch (Exception) { return; }
				// Each request is served on its own pool thread, so a held reply does not block
				// the requests behind it.
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		private void Serve(HttpListenerContext context)
		{
			// Latin1 maps every byte to one character, so the multipart form body can be read as
			// text whatever bytes its parts hold.
			var form = new StreamReader(context.Request.InputStream, Encoding.Latin1).ReadToEnd();
			// For example, service "PlayerService" and method "GetAvaUpdate" give
			// "PlayerService.GetAvaUpdate", the key that Answer and Calls use.
			string call = Field(form, "service") + "." + Field(form, "method");
			Reply reply = null;
			lock (_calls)
			{
				// The call is noted before any hold, so Calls counts a request even while its
				// answer is still waiting.
				_calls.Add(call);
				Queue<Reply> queue;
				// Once a call's queue is empty, every later request for it gets a default Reply.
				if (_replies.TryGetValue(call, out queue) && queue.Count > 0) reply = queue.Dequeue();
			}
			reply = reply ?? new Reply();
			// The wait is capped at 20000 ms, so a hold that is never set cannot keep the request
			// open for good.
			if (reply.hold != null) reply.hold.Wait(20000);
			var response = context.Response;
			response.StatusCode = reply.status;
			response.AddHeader("Protocol-Version", reply.protocol ?? SerializerContext.PORTAL.protocolVersion.ToString());
			if (reply.cookie) response.AppendHeader("Set-Cookie", "JSESSIONID=loopback");
			// A byte[] body goes out raw, which lets a case send something that is no serialized
			// answer at all. Any other body is written with WriteDynamicObject, and a null body
			// sends the empty stream's bytes.
			var bytes = reply.body as byte[];
			if (bytes == null)
			{
				var stream = new FOutputStream();
				if (reply.body != null) stream.WriteDynamicObject(reply.body);
				bytes = stream.ToArray();
			}
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		private static string Field(string form, string name)
		{
			// Captures the text after the part's blank header line, up to the next carriage
			// return.
			return Regex.Match(form, "name=\"" + name + "\"\r\n\r\n([^\r]*)").Groups[1].Value;
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}

	/// <summary>Async's answers to the server's error codes, the 401 relogin and the silent sign-in (issue 8).</summary>
	public class ServiceTests
	{
		private const string FindAccount = "AuthService.FindAccount";

		private static Loopback.Reply Reply(int status, object body = null)
		{
			return new Loopback.Reply { status = status, body = body };
		}

		/// <summary>What the call ended with: the result (or "null"), or the FServiceError it failed with.</summary>
		private static object Outcome<T>(Async<T> call)
		{
			// A successful null result is stored as the text "null", so success with null still
			// ends the wait, and an error is stored as itself.
			object outcome = null;
			call.OnSuccess(result => outcome = (object) result ?? "null").OnFail(error => outcome = error);
			// Runs the engine until one of the callbacks has fired, with 30 as RunUntil's limit;
			// the assertion fails if neither fires in that time.
			Assert.True(Engine.RunUntil(() => outcome != null, 30), "no answer in time");
			return outcome;
		}

		private static FServiceError Failure<T>(Async<T> call)
		{
			return Assert.IsType<FServiceError>(Outcome(call));
		}

		internal static Game AtLoginScreen()
		{
			var game = new Game();
			// The screen dump serves as the failure message, so a failure shows what was displayed
			// instead.
			Assert.True(game.Until(() => game.Shows("LoginScreen")), game.Screen);
			return game;
		}

		/// <summary>Registers this device's identity (the start has looked it up) without entering the game.</summary>
		internal static void SignUpDevice(string nickname)
		{
			// Goes through Services directly rather than the screens, so the account exists but no
			// session has entered the game.
			Assert.IsType<FAuthData>(Outcome(Services.auth.SignUp(new FRegistrationInfo("dv"), nickname)));
		}

		[Fact]
		public void FailuresByStatusCodeAreNotRetried()
		{
			// Each case pairs a first reply with the cause and first argument it should fail with;
			// a null reply means the call is sent to a free port. Status-code failures carry the
			// code as a long, while the 418 error body keeps its own argument, the int 200.
			var cases = new[]
			{
				new { reply = (Loopback.Reply) null, cause = "NO_CONNECTION", arg = (object) 0L },
				new { reply = Reply(404), cause = "SERVER_DOWN", arg = (object) 404L },
				new { reply = Reply(502), cause = "SERVER_MAINTENANCE", arg = (object) 502L },
				new { reply = Reply(503), cause = "SERVER_MAINTENANCE", arg = (object) 503L },
				new { reply = Reply(418, new FServiceError("NOT_ENOUGH_COINS") { args = new object[] { 200 } }), cause = "NOT_ENOUGH_COINS", arg = (object) 200 },
				new { reply = Reply(400), cause = "RESPONSE_CODE", arg = (object) 400L },
				// A body that is no answer of the game's server, such as a proxy's page.
				new { reply = Reply(200, Encoding.ASCII.GetBytes("<html>Welcome</html>")), cause = "RESPONSE_CODE", arg = (object) 200L },
				new { reply = Reply(403, Encoding.ASCII.GetBytes("<html>Forbidden</html>")), cause = "RESPONSE_CODE", arg = (object) 403L }
			};
			using (var game = AtLoginScreen())
			using (var server = new Loopback())
			{
				int calls = 0;
				foreach (var c in cases)
				{
					// A good reply is queued after each failing one, so a resend would succeed and
					// would show up in both the outcome and the call count.
					server.Answer("PlayerService.GetAvaUpdate", c.reply, Reply(200, new FAvaUpdate()));
					Options.portalHost = c.reply == null ? Loopback.FreeUrl() : server.Url;
					var error = Failure(Services.player.GetAvaUpdate().RetryOnTryAgainLaterError(2));
					Assert.Equal(c.cause, error.cause);
					Assert.Equal(c.arg, error.args[0]);
					// With no server reached the count stays the same; otherwise it grows by
					// exactly one. For example, it is still 0 after NO_CONNECTION and becomes 1
					// after the 404, which proves that RetryOnTryAgainLaterError(2) did not
					// resend.
					Assert.Equal(c.reply == null ? calls : ++calls, server.Calls("PlayerService.GetAvaUpdate"));
				}
			}
		}

		[Fact]
		public void ServerErrorsAreRetriedUpToTheLimit()
		{
			// First case traced: 2 retries allow the first try plus two resends, all three get a
			// 500, so the call fails with TRY_AGAIN_LATER and the queued 200 is never fetched. A
			// 400 whose body is a TRY_AGAIN_LATER error is resent just as a 500 is.
			var cases = new[]
			{
				new { replies = new[] { Reply(500), Reply(500), Reply(500), Reply(200, new FAvaUpdate()) }, retries = 2, outcome = "TRY_AGAIN_LATER", calls = 3 },
				new { replies = new[] { Reply(500), Reply(200, new FAvaUpdate()) }, retries = 0, outcome = "TRY_AGAIN_LATER", calls = 1 },
				new { replies = new[] { Reply(500), Reply(500), Reply(200, new FAvaUpdate { level = 7 }) }, retries = 2, outcome = "7", calls = 3 },
				new { replies = new[] { Reply(400, new FServiceError("TRY_AGAIN_LATER")), Reply(200, new FAvaUpdate { level = 8 }) }, retries = 1, outcome = "8", calls = 2 }
			};
			using (var game = AtLoginScreen())
			using (var server = new Loopback())
			{
				int calls = 0;
				foreach (var c in cases)
				{
					server.Answer("PlayerService.GetAvaUpdate", c.replies);
					var call = Services.player.GetAvaUpdate();
					// The retry is set only when it is positive, so the zero case checks a plain
					// call, which fails after a single 500.
					if (c.retries > 0) call.RetryOnTryAgainLaterError(c.retries);
					var outcome = Outcome(call);
					Assert.Equal(c.outcome, outcome is FAvaUpdate ? ((FAvaUpdate) outcome).level.ToString() : ((FServiceError) outcome).cause);
					// The server's count accumulates across cases, so the expected total
					// accumulates too: 3, then 4, 7 and 9.
					Assert.Equal(calls += c.calls, server.Calls("PlayerService.GetAvaUpdate"));
				}
			}
		}

		[Fact]
		public void ProtocolMismatchAsksForAnUpdateAndGameCallsGoBackToTheLoginScreen()
		{
			using (var game = AtLoginScreen())
			using (var server = new Loopback())
			{
				// The second reply is a 200 with a body, but its Protocol-Version of "2" still
				// makes the call fail with PROTOCOL_MISMATCH.
				server.Answer("PlayerService.GetAvaUpdate", Reply(409), new Loopback.Reply { protocol = "2", body = new FAvaUpdate() });
				server.Answer("AuthService.ValidateNickname", Reply(409));
				Assert.Equal("PROTOCOL_MISMATCH", Failure(Services.player.GetAvaUpdate()).cause);
				Assert.Contains("\"Please update the game to the latest version\"", game.Screen);
				Assert.Equal("PROTOCOL_MISMATCH", Failure(Services.player.GetAvaUpdate()).cause);
				// An auth service call is classified the same way.
				Assert.Equal("PROTOCOL_MISMATCH", Failure(Services.auth.ValidateNickname("Tester")).cause);
				// Calls run in order: the login screen's account lookups are done once this one is.
				Outcome(Services.auth.ValidateNickname("Tester"));
				Assert.Equal(2, server.Calls(FindAccount));
			}
		}

		[Fact]
		public void SessionGoneAndBanShowTheirTextAndLeadToTheLoginScreen()
		{
			using (var game = AtLoginScreen())
			using (var server = new Loopback())
			{
				var gone = new FServiceError("SESSION_GONE");
				var banned = new FServiceError("USER_BANNED") { args = new object[] { "CHEATING" } };
				// The two replies are used in the same order as the loop's texts: the
				// session-ended notice first, then the ban.
				server.Answer("PlayerService.GetAvaUpdate", Reply(403, gone), Reply(403, banned));
				server.Answer("AuthService.EnterGame", Reply(403, banned));
				foreach (var text in new[] { "Your session has ended, please sign in again", "Your account is blocked" })
				{
					// Counted before each round, because tapping Ok should lead to the login
					// screen and exactly one more account lookup.
					int lookups = server.Calls(FindAccount);
					Failure(Services.player.GetAvaUpdate());
					Assert.Contains("Label \"" + text + "\"", game.Screen);
					game.Tap("ToastDialog(Clone)/Box/Ok");
					Assert.True(game.Until(() => server.Calls(FindAccount) == lookups + 1), "no account lookup for the login screen");
					Assert.DoesNotContain("ToastDialog", game.Screen);
				}
				// Banned while signing in: a notification only.
				Assert.Equal("USER_BANNED", Failure(Services.auth.EnterGame("u1")).cause);
				Assert.Contains("\"Your account is blocked\"", game.Screen);
				Assert.DoesNotContain("ToastDialog", game.Screen);
			}
		}

		[Fact]
		public void AnUnauthorisedCallSignsInAgainAndIsResent()
		{
			using (var game = AtLoginScreen())
			{
				SignUpDevice("Tester");
				// The session has not entered the game: the stand-in answers 401.
				var avatar = Assert.IsType<FAvaUpdate>(Outcome(Services.player.GetAvaUpdate()));
				Assert.Equal(1, avatar.level);
				Assert.Equal("Tester", UserProfile.userInfo.nickname);
			}
		}

		[Fact]
		public void AnAuthReplyWithoutSessionCookieEndsWithoutCallback()
		{
			using (var game = AtLoginScreen())
			using (var server = new Loopback())
			{
				// Reaches a private static field by its name through reflection; if the field is
				// renamed, GetField returns null and this line throws.
				typeof(HttpClient).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				// The first reply leaves out the session cookie; the second is a plain 200.
				server.Answer("AuthService.ValidateNickname", new Loopback.Reply { cookie = false }, Reply(200));
				bool ended = false;
				Services.auth.ValidateNickname("First").OnSuccess(r => ended = true).OnFail(e => ended = true);
				// The second call takes the queued 200 and succeeds with null, while the first
				// call, answered without a cookie, has fired neither callback.
				Assert.Equal("null", Outcome(Services.auth.ValidateNickname("Second")));
				Assert.False(ended);
			}
		}

		[Fact]
		public void SilentSignInEntersTheWorldForAKnownDeviceAccount()
		{
			using (var game = AtLoginScreen())
			{
				SignUpDevice("Tester");
				// The device account made above lets the restart go straight into the world
				// without the login screen.
				game.Restart();
				Assert.True(game.Until(() => game.Shows("WorldScreen")), game.Screen);
				Assert.DoesNotContain("LoginScreen", game.Screen);
				Assert.Equal("Tester", UserProfile.userInfo.nickname);
			}
		}
	}
}
