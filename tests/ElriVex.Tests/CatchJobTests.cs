using System.Collections.Generic;
using System.Linq;
using ElriVex.Command;
using ElriVex.Controller;
using ElriVex.Data;
using ElriVex.Gotcha.Logic;
using ElriVex.Main;
using Gen;
using UnityEngine;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>J12 catching, and how the catch screen goes on after each answer to a throw.</summary>
	public class CatchJobTests
	{
		/// <summary>The server stand-in's dice: the rolls given, then its own.</summary>
		private sealed class Dice : System.Random
		{
			public readonly Queue<double> rolls = new Queue<double>();

			public override double NextDouble() { return rolls.Count > 0 ? rolls.Dequeue() : base.NextDouble(); }
		}

		/// <summary>The object's path, with the index among same-named siblings.</summary>
		private static string PathOf(GameObject go)
		{
			var parent = go.transform.parent;
			if (parent == null) return go.name;
			var twins = Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(t => t.name == go.name).ToList();
			return PathOf(parent.gameObject) + "/" + go.name + (twins.Count > 1 ? "[" + twins.IndexOf(go.transform) + "]" : "");
		}

		/// <summary>Signs a new account up, at a time when several wild creatures stand within reach of the fix.</summary>
		private static GameServer.Account EnterWorld(Game game, Dice dice)
		{
			game.server.game.Clock = () => 1800000600000L;
			game.server.game.random = dice;
			Assert.True(game.Until(() => game.Shows("Create")), game.Screen);
			game.Type("Nickname/Input", "catcher");
			game.Tap("Create");
			Assert.True(game.Until(() => game.Shows("Accept")), game.Screen);
			game.Tap("Accept");
			GameServer.Account account = null;
			Assert.True(game.Until(() => WorldContext.i != null && WorldContext.i.IsLoaded() && (account = game.server.game.accounts.Values.SingleOrDefault()) != null && account.position != null), game.Screen);
			return account;
		}

		/// <summary>Taps the nearest wild creature on the map once the map takes taps.</summary>
		private static void TapCreature(Game game)
		{
			var here = GameContext.i.locationManager.currentLocation;
			Assert.True(game.Until(() => WorldContext.i.IsWorldScreenAvailable() && Object.FindObjectsOfType<CreatureData>().Any()), game.Screen);
			var wild = Object.FindObjectsOfType<CreatureData>().OrderBy(c => c.Creature.coords.toGroundLevel().DistanceToInMeters(here)).First();
			game.Tap(PathOf(wild.gameObject));
			Assert.True(game.Until(() => Host.Find("GotchaScreen(Clone)/UI/Close") != null, 20), game.Screen);
		}

		private static void Fling(float dx)
		{
			Host.Swipe(new Vector2(540, 140), new Vector2(540 + 5 * dx, 640), 5);
		}

		[Fact]
		public void J12_ACreatureTappedOnTheMapIsFedCaughtAndTheStorageAndShopOpenFromItsScene()
		{
			using (var game = new Game())
			{
				var dice = new Dice();
				var account = EnterWorld(game, dice);
				account.bag[ItemType.FOOD_CALM_DOWN] = 1;
				// The camera reports a placeholder size until its first frames come, then the size it delivers.
				var webCam = GameContext.i.WebCamTexture;
				webCam.width = webCam.height = 16;
				TapCreature(game);
				// The camera view comes first (a gyroscope, the camera allowed); the switch turns it off.
				Assert.True(game.Until(() => game.Shows("ArBackground")), game.Screen);
				webCam.width = 1280;
				webCam.height = 720;
				Assert.True(game.Until(() => Host.Find("GotchaScreen(Clone)/ArBackground").GetComponent<UnityEngine.UI.AspectRatioFitter>().aspectRatio == 1280f / 720f, 1));
				game.Tap("GotchaScreen(Clone)/UI/ArSwitch");
				Assert.True(game.Until(() => game.Shows("  Environment") && !game.Shows("ArBackground") && game.Shows("Count \"30\"")), game.Screen);

				game.Tap("GotchaScreen(Clone)/UI/Items");
				Assert.True(game.Until(() => game.Shows("Calm Berry")), game.Screen);
				game.Tap(PathOf(Object.FindObjectsOfType<BagItemSlot>().First(s => s.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text == "Calm Berry")).gameObject));
				Assert.True(game.Until(() => game.Shows("Feed <FOOD_CALM_DOWN>") && !game.Shows("ItemsPanel(Clone)")), game.Screen);
				game.Tap("GotchaScreen(Clone)/Feed");
				Assert.True(game.Until(() => game.Shows("FeedWith <FOOD_CALM_DOWN>")), game.Screen);
				Assert.Equal(0, account.Count(ItemType.FOOD_CALM_DOWN));

				dice.rolls.Enqueue(0);
				Fling(0);
				Assert.True(game.Until(() => game.Shows("GotchaPanel"), 20), game.Screen);
				Assert.Equal(2, account.creatures.Count);
				game.Tap("GotchaPanel/Close");
				Assert.True(game.Until(() => game.Shows("WorldScreen(Clone)") && !game.Shows("GotchaScreen")), game.Screen);

				// A full storage offers the storage; closing it asks the server again, which now has no balls: the shop.
				account.storageSize = account.creatures.Count;
				TapCreature(game);
				Assert.True(game.Until(() => game.Shows("Your creature storage is full")), game.Screen);
				game.Tap("GotchaScreen(Clone)/UI/Storage");
				Assert.True(game.Until(() => game.Shows("Storage(Clone)")), game.Screen);
				account.storageSize = 250;
				account.bag.Remove(ItemType.MAGIC_BALL_SIMPLE);
				game.Tap("Storage(Clone)/Close");
				Assert.True(game.Until(() => Host.Find("GotchaScreen(Clone)/UI/Shop") != null && !game.Shows("Storage(Clone)")), game.Screen);
				game.Tap("GotchaScreen(Clone)/UI/Shop");
				Assert.True(game.Until(() => game.Shows("ShopPanel(Clone)")), game.Screen);
				account.bag[ItemType.MAGIC_BALL_SIMPLE] = 5;
				game.Tap("ShopPanel(Clone)/Close");
				Assert.True(game.Until(() => game.Shows("Count \"5\"") && !game.Shows("ShopPanel(Clone)")), game.Screen);

				game.Tap("GotchaScreen(Clone)/UI/Close");
				Assert.True(game.Until(() => game.Shows("WorldScreen(Clone)") && !game.Shows("GotchaScreen") && account.session.catching == null), game.Screen);

				// The creature is caught elsewhere while the storage is open: the server has no catch to go on with.
				account.storageSize = account.creatures.Count;
				TapCreature(game);
				Assert.True(game.Until(() => game.Shows("Your creature storage is full")), game.Screen);
				game.Tap("GotchaScreen(Clone)/UI/Storage");
				Assert.True(game.Until(() => game.Shows("Storage(Clone)")), game.Screen);
				lock (game.server.game) { account.done.Add(account.session.catching.wild.id); account.session.catching = null; }
				game.Tap("Storage(Clone)/Close");
				Assert.True(game.Until(() => Host.Find("GotchaScreen(Clone)/UI/Shop") != null && game.Shows("Something went wrong, please try again later")), game.Screen);
				game.Tap("GotchaScreen(Clone)/UI/Close");
				Assert.True(game.Until(() => game.Shows("WorldScreen(Clone)") && !game.Shows("GotchaScreen")), game.Screen);
			}
		}

		/// <summary>As CreatureData does on a tap: the server starts the catch and the catch screen shows it.</summary>
		private static CatchCreatureController Catch(Game game, GameServer.Wild wild)
		{
			var creature = new FWildCreature { id = wild.id, name = wild.name, coords = wild.coords };
			FCatchingCreature catching = null;
			Service.Services.gamePlay.StartCatchingCreature(FCreatureRequest.of(creature, true)).OnSuccess(c => catching = c);
			Assert.True(game.Until(() => catching != null, 10));
			CatchCreatureController screen = null;
			GameContext.i.ShowScreen(Prefabs.screen.gotcha, s => (screen = s.GetComponent<CatchCreatureController>()).Prepare(catching, creature), s => { });
			Assert.True(game.Until(() => screen != null && screen.catchUi.activeSelf, 10));
			// Calmed, as by the calm-down food, so that no throw bounces off an attack.
			screen.creatureContainer.GetComponentInChildren<CreatureBehavior>().SetCalmDownTime(600000);
			return screen;
		}

		[Fact]
		public void TheCatchScreenGoesOnAsTheServerAnswersTheThrow()
		{
			using (var game = new Game())
			{
				// The player's choice of the plain scene over the camera one.
				PlayerPrefs.SetString("PREFERED_CATCH_SCENE", "Normal");
				var dice = new Dice();
				var account = EnterWorld(game, dice);
				var wilds = GameServer.Map.Wilds(game.server.game, account, account.position).Where(w => GameServer.Map.Near(w, account.position)).ToList();
				var screen = Catch(game, wilds[0]);
				var balls = int.Parse(screen.ballsQuantity.text);

				// Past the creature: the ball is spent and the next one readied.
				Fling(100);
				Assert.True(game.Until(() => screen.ballsQuantity.text == (balls - 1).ToString(), 10), game.Screen);

				// Hit but broke free: it comes back for the next ball.
				dice.rolls.Enqueue(0.99);
				dice.rolls.Enqueue(0.99);
				Fling(0);
				Assert.True(game.Until(() => screen.ballsQuantity.text == (balls - 2).ToString() && screen.catchUi.activeSelf, 20), game.Screen);
				Assert.True(screen.creatureContainer.activeSelf);
				Assert.False(screen.gotchaPanel.gameObject.activeSelf);

				dice.rolls.Enqueue(0);
				Fling(0);
				Assert.True(game.Until(() => screen.gotchaPanel.gameObject.activeSelf, 20), game.Screen);
				Assert.Contains(account.creatures, c => c.name == wilds[0].name);

				// Broke free and ran away: back to the world.
				screen = Catch(game, wilds[1]);
				dice.rolls.Enqueue(0.99);
				dice.rolls.Enqueue(0);
				Fling(0);
				Assert.True(game.Until(() => game.Shows("WorldScreen"), 30), game.Screen);
				Assert.Contains(wilds[1].id, account.done);
			}
		}
	}
}
