using System.Collections.Generic;
using System.Threading;
using ElriVex.Cached;
using ElriVex.Command;
using Gen;
using Service;
using UnityEngine;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>The rules the helpers of issue 6 carry: the call queue, the creature cache's edits, the news read, the server time.</summary>
	public class HelperTests
	{
		[Fact]
		public void QueuedCallsRunOneAtATimeInOrder()
		{
			using (var game = ServiceTests.AtLoginScreen())
			using (var server = new Loopback())
			{
				var first = new ManualResetEventSlim();
				server.Answer("AuthService.GetNews", new Loopback.Reply { hold = first });
				var done = new List<int>();
				for (int i = 0; i < 3; i++)
				{
					int n = i;
					Services.auth.GetNews("English", "").OnSuccess(article => done.Add(n));
				}
				Assert.True(game.Until(() => server.Calls("AuthService.GetNews") > 0, 30));
				// While the first waits for its answer, the others are not sent.
				Assert.False(game.Until(() => server.Calls("AuthService.GetNews") > 1, 5));
				first.Set();
				Assert.True(game.Until(() => done.Count == 3, 30));
				Assert.Equal(new[] { 0, 1, 2 }, done);
			}
		}

		/// <summary>The cache as the server hands it: creatures a (hp 10), b (hp 2) and c.</summary>
		private static UserCreaturesCache ReadCreatures(Loopback server)
		{
			var list = new FUserCreaturesList { userCreatures = new List<FUserCreature>
			{
				new FUserCreature { id = "a", hp = 10 }, new FUserCreature { id = "b", hp = 2 }, new FUserCreature { id = "c", hp = 5 }
			} };
			server.Answer("UserCreatureService.GetUserCreatures", new Loopback.Reply { body = list }, new Loopback.Reply { body = list });
			var cache = new UserCreaturesCache();
			cache.Update();
			Assert.True(Engine.RunUntil(() => cache.GetCachedValue() != null, 10));
			return cache;
		}

		private static FUserCreature Creature(UserCreaturesCache cache, string id)
		{
			return cache.GetCachedValue().userCreatures.Find(c => c.id == id);
		}

		[Fact]
		public void ArenasAndLibrariesMarkTheirDefenders()
		{
			using (var game = ServiceTests.AtLoginScreen())
			using (var server = new Loopback())
			{
				var cache = ReadCreatures(server);
				cache.MarkAsDefender(BuildingType.ARENA, "a");
				cache.MarkAsDefender(BuildingType.LIBRARY, "b");
				cache.MarkAsDefender(BuildingType.STOP, "c");
				Assert.Equal(new[] { true, false }, new[] { Creature(cache, "a").isArenaDefender, Creature(cache, "a").isLibraryDefender });
				Assert.Equal(new[] { true, true }, new[] { Creature(cache, "b").isArenaDefender, Creature(cache, "b").isLibraryDefender });
				Assert.Equal(new[] { false, false }, new[] { Creature(cache, "c").isArenaDefender, Creature(cache, "c").isLibraryDefender });
			}
		}

		[Fact]
		public void BattleItemsTakeTheDamageOffTheAttackers()
		{
			using (var game = ServiceTests.AtLoginScreen())
			using (var server = new Loopback())
			{
				var cache = ReadCreatures(server);
				var a = Creature(cache, "a");
				var b = Creature(cache, "b");
				cache.ApplyBattleItems(new List<FFightItem>
				{
					new FFightItem { attackerId = "a", attackerDamageReceived = 3.333f },
					new FFightItem { attackerId = "b", attackerDamageReceived = 5 },
					new FFightItem { attackerId = "gone", attackerDamageReceived = 1 },
					new FFightItem { attackerId = "a", attackerDamageReceived = 1 }
				});
				// Rounded to hundredths after each item; never below zero.
				Assert.Equal(5.67f, a.hp, 3);
				Assert.Equal(0f, b.hp);
				Assert.Equal(5f, Creature(cache, "c").hp);
				// A creature the copy does not hold makes it be read again.
				Assert.True(game.Until(() => server.Calls("UserCreatureService.GetUserCreatures") == 2, 10));
			}
		}

		[Fact]
		public void TheServerTimeCountsOnFromTheConfigsEpochMilliseconds()
		{
			using (var game = ServiceTests.AtLoginScreen())
			{
				// Handled as the start does with the config EnterGame answers.
				var config = new FConfig { serverTime = 1700000000123 };
				config.Handle();
				Assert.InRange(config.CurrentServerTime(), 1700000000122, 1700000000123);
				Engine.RunFor(5);
				Assert.InRange(config.CurrentServerTime(), 1700000005123, 1700000005223);
			}
		}

		[Fact]
		public void ReadingNewsKeepsOnlyTheActiveIdsSeen()
		{
			using (var game = ServiceTests.AtLoginScreen())
			{
				ServiceTests.SignUpDevice("Reader");
				// "gone" is no longer active; the stand-in's news are "welcome" and "altars".
				PlayerPrefs.SetString("Gogame.seenNews", "gone,altars,");
				game.Restart();
				Assert.True(game.Until(() => game.Shows("WorldScreen")), game.Screen);
				// What WorldContext does once the world has loaded: the startup warning, then the news.
				GameContext.i.DestroyLoadingScreen();
				game.Tap("ToastDialog(Clone)/Box/Ok");
				Assert.True(game.Until(() => game.Shows("\"Welcome\"")), game.Screen);
				game.Tap("NewsDialog(Clone)/Ok");
				Assert.Equal("altars,welcome,", PlayerPrefs.GetString("Gogame.seenNews"));
			}
		}
	}
}
