using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;

namespace ElriVex.Tests
{
	/// <summary>
	/// The program as the Player starts it: the server stand-in on a free loopback port, a fresh device (data
	/// folder), the boot scene, and frames run as fast as they go.
	/// </summary>
	public sealed class Game : IDisposable
	{
		public readonly GameServer.Server server = new GameServer.Server();
		public string dataPath = NewDataPath();

		private static string NewDataPath() { return Path.Combine(Path.GetTempPath(), "elrivex-test-" + Guid.NewGuid().ToString("N")); }

		public Game(bool gpsFix = true)
		{
			Reset();
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint) free.LocalEndpoint).Port;
			free.Stop();
			server.Start(port);
			Engine.DataPath = dataPath;
			Debug.ConsoleLevel = LogType.Error;
			if (gpsFix) Device.SetFix(52.52, 13.405);
			Player.BootScene.Build("http://127.0.0.1:" + port);
		}

		/// <summary>Another start of the program on the same device and server; the Player's settings go with the old one.</summary>
		public void Restart()
		{
			Stop();
			Forget();
			Player.BootScene.Build(Options.portalHosts);
		}

		/// <summary>A start on another device against the same server.</summary>
		public void NewDevice()
		{
			Engine.DataPath = dataPath = NewDataPath();
			Reset();
			Device.SetFix(52.52, 13.405);
			Player.BootScene.Build(Options.portalHosts);
		}

		/// <summary>A new device: no fix, no signed-in identities.</summary>
		private static void Reset()
		{
			Stop();
			Forget();
			Device.LoseFix();
			FB.LogOut();
		}

		/// <summary>Nobody to sign in with Facebook or Google (the Player's "facebook" and "google").</summary>
		private static void Forget()
		{
			FB.HostIdentity = null;
			Device.googleId = Device.googleToken = null;
		}

		private static void Stop()
		{
			Engine.Reset();
			// The request queue is static: a call cut off by the reset would keep it blocked.
			var handler = typeof(Service.Services).Assembly.GetType("Service.Handler");
			((System.Collections.Generic.Queue<System.Collections.IEnumerator>) handler.GetField("queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			handler.GetField("processingCoroutine", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			UserProfile.Reset();
			// The engine's clock starts again at zero; the last avatar update's time belongs to the old clock.
			UserProfile.avaUpdateTime = 0;
			// A start that ended mid-zoom would leave the camera marked as moving.
			GameContext.CameraMoving = false;
			// The model cache would hand out creature models of the last scene, destroyed with it.
			ElriVex.Main.Prefabs.creatures = new ElriVex.Main.Creatures();
			Util.Log.sendLogQueue.Clear();
			// The shop's store and its prices are static: a new start has neither.
			foreach (var name in new[] { "_storeController", "_storeExtensionProvider" })
				typeof(ElriVex.Main.Purchaser).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			ElriVex.Controller.ShopController.ProductLotNames.Clear();
			// The last encounter's time belongs to the old clock too.
			typeof(ElriVex.Command.FEncounterDetails).GetField("_lastEncounterTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
			// Creature types marked as having no model stay marked for the process.
			((System.Collections.Generic.HashSet<string>) typeof(ElriVex.Main.Creatures).GetField("MissingModels", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		}

		/// <summary>Signs a new account up as the player does; setup runs on its server state before the first map update. Waits for
		/// the world and dismisses the startup notices.</summary>
		internal GameServer.Account Enter(string nickname, Action<GameServer.Account, GameServer.Game> setup = null)
		{
			Xunit.Assert.True(Until(() => Shows("Create")), Screen);
			int before = server.game.accounts.Count;
			Type("Nickname/Input", nickname);
			Tap("Create");
			Xunit.Assert.True(Until(() => Shows("LicenceDialog")), Screen);
			Tap("LicenceDialog(Clone)/Buttons/Accept");
			Xunit.Assert.True(Until(() => server.game.accounts.Count > before), Screen);
			lock (server.game) if (setup != null) setup(Me, server.game);
			Xunit.Assert.True(Until(() => ElriVex.Main.WorldContext.i != null && ElriVex.Main.WorldContext.i.IsLoaded() && Host.Find("LoadingScreen(Clone)") == null), Screen);
			while (Until(() => Host.Find("ToastDialog(Clone)") != null || Host.Find("NewsDialog(Clone)") != null, 3))
				Tap(Host.Find("ToastDialog(Clone)") != null ? "ToastDialog(Clone)/Box/Ok" : "NewsDialog(Clone)/Ok");
			return Me;
		}

		/// <summary>The account the test signed up last.</summary>
		internal GameServer.Account Me { get { return server.game.accounts.Values.Last(); } }

		/// <summary>Reads the account's server state under the server's lock.</summary>
		internal T Read<T>(Func<GameServer.Account, T> read) { lock (server.game) return read(Me); }

		public string Screen { get { return Host.Print(); } }

		public bool Shows(string text) { return Screen.Contains(text); }

		public bool Until(Func<bool> condition, float seconds = 30f) { return Engine.RunUntil(condition, seconds); }

		public void Wait(float seconds) { Engine.RunFor(seconds); }

		public void Tap(string path) { if (!Host.Tap(path)) throw new InvalidOperationException("cannot tap " + path + "\n" + Screen); }

		public void Type(string path, string text) { if (!Host.Type(path, text)) throw new InvalidOperationException("cannot type into " + path + "\n" + Screen); }

		public void Dispose()
		{
			Reset();
			server.Stop();
			try { Directory.Delete(dataPath, true); } catch (IOException) { }
		}
	}
}
