using System;
using System.Net;
using System.Net.Sockets;
using ElriVex.Command;
using Gen;
using Service;
using UnityEngine;
using Util;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>The game server stand-in answering the client's own Async calls, run by the engine's frames.</summary>
	public class GameServerTests : IDisposable
	{
		private readonly GameServer.Server _server = new GameServer.Server();

		public GameServerTests()
		{
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint) free.LocalEndpoint).Port;
			free.Stop();
			_server.Start(port);
			Engine.Reset();
			new GameObject("SmartCoroutine", typeof(SmartCoroutineRunner));
			Options.portalHosts = "http://127.0.0.1:" + port;
			Options.portalHost = null;
		}

		public void Dispose()
		{
			Engine.Reset();
			_server.Stop();
		}

		private static T Answer<T>(Async<T> call)
		{
			var answer = default(T);
			bool done = false;
			call.OnSuccess(result => { answer = result; done = true; }).OnFail(error => { throw new Exception("call failed: " + error.cause); });
			Assert.True(Engine.RunUntil(() => done, 20), "no answer in time");
			return answer;
		}

		private static FServiceError Failure<T>(Async<T> call)
		{
			FServiceError failure = null;
			call.OnSuccess(result => { throw new Exception("call succeeded"); }).OnFail(error => failure = error);
			Assert.True(Engine.RunUntil(() => failure != null, 20), "no failure in time");
			return failure;
		}

		/// <summary>Device identity without account, sign-up, entering: each answer comes back as the client's class.</summary>
		private static FAuthData SignUpAndEnter(string nickname)
		{
			var device = new AuthData { authType = AuthType.DEVICE, profileId = "device-" + nickname };
			Assert.Null(Answer(Services.auth.FindAccount(device)));
			var account = Answer(Services.auth.SignUp(new FRegistrationInfo("dv"), nickname));
			var update = Answer(Services.auth.EnterGame(account.info.userId));
			Assert.Equal(nickname, ((FUserInfo) update.FindFirst(typeof(FUserInfo))).nickname);
			Assert.NotNull(update.FindFirst(typeof(FConfig)));
			return account;
		}

		[Fact]
		public void AnAsyncCallReachesItAndGetsTheDeserializedAnswer()
		{
			var account = SignUpAndEnter("Tester");

			Assert.Equal("Tester", account.info.nickname);
			Assert.NotNull(HttpClient.GetInstance().GetCookie("JSESSIONID"));
			var taken = Answer(Services.auth.ValidateNickname("tester"));
			Assert.Equal(FNicknameValidationError.DUPLICATE, taken.error);
			Assert.Equal("tester1", taken.suggestedNickname);
			var avatar = Answer(Services.player.GetAvaUpdate());
			Assert.Equal(1, avatar.level);
			Assert.Equal(100, avatar.coins);
		}

		[Fact]
		public void AnErrorComesAsAnFServiceError()
		{
			SignUpAndEnter("Poor");

			// A bag upgrade costs 200 coins; a new account has 100.
			var error = Failure(Services.player.UpgradeBag());

			Assert.Equal("NOT_ENOUGH_COINS", error.cause);
			Assert.Equal(200, error.args[0]);
			Assert.Equal(100, Answer(Services.player.GetAvaUpdate()).coins);
		}
	}
}
