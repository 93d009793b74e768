/*
 * End-to-end tests of altars and obelisks played through the client's screens. Each test enters
 * the world with a setup delegate that edits the account and server world before the first map
 * update, moves the simulated device fix next to a building, taps UI paths and waits with Until
 * for text on screen, then checks the server's state through Read or the server objects directly.
 * Visit, Magician, Obelisk and Cast wrap the steps the tests repeat. Whenever a test changes
 * server state outside setup, it locks the server game object so the change cannot interleave with
 * other code that locks the same object.
 */
using System;
using System.Linq;
using ElriVex.Data;
using ElriVex.Main;
using GameServer;
using Gen;
using UnityEngine;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>J15 and J16: altars, obelisks and quests, driven through the screens.</summary>
	public class MagicQuestJobTests
	{
		/// <summary>
		/// Nearest measures distance from this fixed point, not from the device's current fix.
		/// </summary>
		private static readonly Command.GeoCoords Here = new Command.GeoCoords { latitude = 52.52, longitude = 13.405 };

		/// <summary>A new account "Walker" in the world; setup runs on its server state before the first map update.</summary>
		private static Game Enter(Action<Account, GameServer.Game> setup)
		{
			var game = new Game();
			game.Enter("Walker", setup);
			return game;
		}

		private static Site Nearest(GameServer.Game g, BuildingType type)
		{
			// First throws InvalidOperationException if no building of the type is around this
			// point; otherwise the closest one wins.
			return Map.Around(g, Here, null).Where(s => s.type == type).OrderBy(s => Map.Distance(s.coords, Here)).First();
		}

		/// <summary>Walks to the building and taps it on the map.</summary>
		private static void Visit(Game game, Site site)
		{
			// The device is moved onto the building and the test waits before tapping, so the
			// client has taken the new position before the tap.
			Device.SetFix(site.coords.latitude, site.coords.longitude);
			game.Wait(11);
			// Map buildings are tapped by an object name made of type and id, as in "ALTAR:<id>".
			game.Tap(site.type + ":" + site.id);
		}

		/// <summary>A player who may put altars, with the runes of the double-drop and the stop-field recipes and the second one.</summary>
		private static void Magician(Account a)
		{
			a.level = 5;
			a.allianceSeen = true;
			// Each rune of both recipes gets one more than its current count, so a rune listed in
			// both recipes ends up with 2.
			foreach (var rune in Rules.Runes(RecipeType.RECIPE_DOUBLE_DROP_FROM_STOPS_1).Concat(Rules.Runes(RecipeType.RECIPE_PERSONAL_STOP_FIELD_1))) a.bag[rune] = a.Count(rune) + 1;
			// Only the stop-field recipe is learned; the double-drop spell comes from the altar.
			a.recipes.Add(RecipeType.RECIPE_PERSONAL_STOP_FIELD_1);
		}

		[Fact]
		public void J15_AnAltarOpensWithItsPasswordTakesRunesCastsAndChangesItsSpell()
		{
			using (var game = new Game())
			{
				// The first player, Keeper, puts an altar with password "abcd"; the second player,
				// Walker, then visits it.
				game.Enter("Keeper", (a, g) => { a.level = 5; a.allianceSeen = true; a.recipes.Add(RecipeType.RECIPE_DOUBLE_DROP_FROM_STOPS_1); });
				game.Tap("MainMenuButton");
				game.Tap("MainMenuDialog(Clone)/Magic");
				Assert.True(game.Until(() => game.Shows("PutAltar")), game.Screen);
				game.Tap("Runes/PutAltar");
				game.Tap("RecipeListPanel(Clone)/recipesList/RecipeRow(Clone)");
				Assert.True(game.Until(() => game.Shows("PutAltarPanel(Clone)")), game.Screen);
				game.Tap("PutAltarPanel(Clone)/Shared");
				game.Type("PutAltarPanel(Clone)/Password", "abcd");
				game.Tap("PutAltarPanel(Clone)/Put");
				// A non-null altarCoords in the profile marks that the server has placed the
				// altar.
				Assert.True(game.Until(() => UserProfile.avaUpdate.altarCoords != null), game.Screen);
				// Placed sites are keyed by "A" followed by the owner's user id.
				var site = game.Read(a => game.server.game.placed["A" + a.userId]);
				var place = game.server.game.places[site.id];
				// A second device lets another account visit the altar on the same server.
				game.NewDevice();
				game.Enter("Walker", (a, g) => Magician(a));
				Visit(game, site);
				Assert.True(game.Until(() => game.Shows("PasswordPanel(Clone)")), game.Screen);
				game.Type("PasswordPanel(Clone)/Password", "0000");
				game.Tap("PasswordPanel(Clone)/Ok");
				// A wrong password must leave the altar panel closed.
				Assert.True(game.Until(() => game.Shows("Wrong password.")), game.Screen);
				Assert.DoesNotContain("AltarPanel(Clone)", game.Screen);

				game.Tap(site.type + ":" + site.id);
				game.Type("PasswordPanel(Clone)/Password", "abcd");
				game.Tap("PasswordPanel(Clone)/Ok");
				Assert.True(game.Until(() => game.Shows("AltarPanel(Clone)")), game.Screen);
				Assert.Contains("Spell \"Double Drop\"", game.Screen);
				Assert.Contains("Name \"Keeper\"", game.Screen);
				// No Cast button is shown while Walker is not the altar's owner.
				Assert.Null(Host.Find("AltarPanel(Clone)/Cast"));
				// The first tap puts Walker's only RUNE_1 into Slot1, leaving 0 in the bag; the
				// second tap takes it back, bringing it to 1 again.
				game.Tap("AltarPanel(Clone)/Runes/Slot1");
				Assert.True(game.Until(() => game.Shows("Owner \"Walker\"")), game.Screen);
				Assert.Equal(0, game.Read(a => a.Count(ItemType.RUNE_1)));
				game.Tap("AltarPanel(Clone)/Runes/Slot1");
				Assert.True(game.Until(() => !game.Shows("Owner \"Walker\"")), game.Screen);
				Assert.Equal(1, game.Read(a => a.Count(ItemType.RUNE_1)));
				game.Tap("AltarPanel(Clone)/Close");

				// Ownership is handed to Walker directly on the server; Changed marks the site so
				// the next map update carries it, and the test waits up to 20 for the client's
				// AltarData to show the new owner.
				lock (game.server.game)
				{
					place.ownerId = game.Me.userId;
					place.ownerNickname = "Walker";
					game.server.game.Changed(site);
				}
				Assert.True(game.Until(() => WorldContext.i.buildingController.GetComponentsInChildren<AltarData>().Any(d => d.building.altar.ownerId == place.ownerId), 20));
				game.Tap(site.type + ":" + site.id);
				Assert.True(game.Until(() => game.Shows("AltarPanel(Clone)")), game.Screen);
				// As owner, Walker opens the altar without the password prompt.
				Assert.DoesNotContain("PasswordPanel(Clone)", game.Screen);
				Host.Tap("AltarPanel(Clone)/Cast");
				// Casting with empty slots must show "Runes missing." instead of casting.
				Assert.True(game.Until(() => game.Shows("Runes missing.")), game.Screen);
				Cast(game, place);
				Assert.True(game.Read(a => a.buffs.Any(b => b.type == BuffType.DOUBLE_DROP_FROM_STOPS)));

				game.Tap(site.type + ":" + site.id);
				Assert.True(game.Until(() => game.Shows("AltarPanel(Clone)")), game.Screen);
				// Changing the spell picks the first recipe row (Walker knows only the stop-field
				// recipe) and confirms in a modal dialog.
				game.Tap("AltarPanel(Clone)/ChangeSpell");
				Assert.True(game.Until(() => game.Shows("SelectRecipe(Clone)")), game.Screen);
				game.Tap("SelectRecipe(Clone)/content/RecipeListPanel(Clone)/recipesList/RecipeRow(Clone)");
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => game.Shows("Spell \"Stop Field\"")), game.Screen);
				Assert.Equal(RecipeType.RECIPE_PERSONAL_STOP_FIELD_1, place.recipe);
				Assert.DoesNotContain("SelectRecipe(Clone)", game.Screen);

				Cast(game, place);
				// Single requires exactly one placed stop, the one the stop-field spell created.
				var stop = "STOP:" + game.Read(a => game.server.game.placed.Values.Single(s => s.type == BuildingType.STOP).id);
				Assert.True(game.Until(() => game.Shows(stop) && game.Shows("Icon <RECIPE_PERSONAL_STOP_FIELD_1>")), game.Screen);
				// The field's stop goes with the buff.
				lock (game.server.game)
				{
					// 30 minutes is 30 * 60 * 1000 = 1,800,000 ms; the clock is replaced by a
					// constant, so server time stays at that moment for the rest of the test.
					long end = game.server.game.Now + 30 * 60 * 1000;
					game.server.game.Clock = () => end;
				}
				Assert.True(game.Until(() => !game.Shows(stop) && !game.Shows("Icon <RECIPE_PERSONAL_STOP_FIELD_1>")), game.Screen);
			}
		}

		/// <summary>Puts the player's runes into the altar's three slots and casts its spell.</summary>
		private static void Cast(Game game, Place place)
		{
			// Each tap puts one of the player's runes into the next slot; the spell needs all
			// three.
			foreach (var slot in new[] { "Slot1", "Slot2", "Slot3" })
			{
				game.Tap("AltarPanel(Clone)/Runes/" + slot);
			}
			// The slot count is read from the server's place and the Cast button must no longer
			// show as disabled before it is tapped.
			Assert.True(game.Until(() => game.Read(a => place.runes.Count) == 3 && !game.Shows("Cast (disabled)")), game.Screen);
			game.Tap("AltarPanel(Clone)/Cast");
			// A successful cast shows its message and closes the altar panel.
			Assert.True(game.Until(() => game.Shows("The spell is cast") && !game.Shows("AltarPanel(Clone)")), game.Screen);
		}

		[Fact]
		public void J15_ASharedAltarOpensWithoutPasswordButKeepsOthersRunes()
		{
			// The setup delegate assigns site while Enter runs, before Visit uses it.
			Site site = null;
			using (var game = Enter((a, g) =>
			{
				Magician(a);
				site = Nearest(g, BuildingType.ALTAR);
				// A shared altar with no password hash, whose second slot (index 1, shown as
				// Slot2) holds another player's rune.
				g.Place(site).shared = true;
				g.Place(site).passwordHash = null;
				g.Place(site).runes[1] = new Account { userId = "other", nickname = "Other" };
			}))
			{
				Visit(game, site);
				Assert.True(game.Until(() => game.Shows("AltarPanel(Clone)")), game.Screen);
				Assert.DoesNotContain("PasswordPanel(Clone)", game.Screen);
				Assert.Contains("Owner \"Other\"", game.Screen);
				game.Tap("AltarPanel(Clone)/Runes/Slot2");
				Assert.True(game.Until(() => game.Shows("You cannot take another player's rune")), game.Screen);
				// The rune in that slot still belongs to the other player on the server.
				Assert.Equal("other", game.Read(a => game.server.game.places[site.id].runes[1].userId));
			}
		}

		/// <summary>The obelisk nearest to the start; the daily quest is to open one chest.</summary>
		private static Site Obelisk(Account a, GameServer.Game g)
		{
			// The daily quest is forced to "open one chest" with no element, so one chest
			// completes it.
			var quest = Rules.Daily(g, a);
			quest.type = QuestType.OPEN_CHEST;
			quest.elementType = null;
			quest.count = 1;
			return Nearest(g, BuildingType.OBELISK);
		}

		[Fact]
		public void J16_AnObeliskChangesTheDailyQuestAndOpensAWeeklyFragmentThatTheQuestMenuShows()
		{
			Site site = null;
			using (var game = Enter((a, g) => site = Obelisk(a, g)))
			{
				Visit(game, site);
				Assert.True(game.Until(() => game.Shows("ObeliskPanel(Clone)")), game.Screen);
				Assert.Contains("Title \"Treasure Hunter\"", game.Screen);
				Assert.Contains("Progress \"0 / 1\"", game.Screen);
				// Changing the daily quest asks for confirmation; a second change straight after
				// is refused.
				game.Tap("Daily/Change/Button");
				game.Tap("ModalDialog(Clone)/Yes");
				// The wait needs both the button back and the old quest title gone, so the new
				// quest is on screen before the next tap.
				Assert.True(game.Until(() => Host.Find("Daily/Change/Button") != null && !game.Shows("Treasure Hunter")), game.Screen);
				Assert.NotEqual(QuestType.OPEN_CHEST, game.Read(a => a.daily.type));
				Host.Tap("Daily/Change/Button");
				Assert.True(game.Until(() => game.Shows("A new quest is not available yet")), game.Screen);

				Assert.Contains("Top \"Open the fragments of the map\"", game.Screen);
				// Taking the weekly fragment adds exactly one fragment to the account and removes
				// the button.
				game.Tap("Weekly/Get/Button");
				Assert.True(game.Until(() => game.Shows("Fragment <")), game.Screen);
				Assert.Equal(1, game.Read(a => a.fragments.Count));
				Assert.Null(Host.Find("Weekly/Get/Button"));

				game.Tap("ObeliskPanel(Clone)/Close");
				game.Tap("MainMenuButton");
				game.Tap("MainMenuDialog(Clone)/Quests");
				// The expected title is built from whichever daily quest type the change produced.
				var title = "Title \"" + Component.Localization.LocalizedTitles.QuestTitle(game.Read(a => a.daily.type).ToString()) + "\"";
				Assert.True(game.Until(() => game.Shows("QuestPanel(Clone)") && game.Shows(title) && game.Shows("F0 <>")), game.Screen);
				Assert.Contains("Bottom \"Visit obelisks to get map fragments\"", game.Screen);
				Assert.Null(Host.Find("Daily/Change"));
				// The quest panel hides the world objects while it is open.
				Assert.False(WorldContext.i.worldObjects.activeInHierarchy);

				// The tab refreshes every 5 s; the fragment's texture it replaces is destroyed.
				var fragment = Host.Find("F0").GetComponent<Controller.Quest.FragmentTemplate>();
				// The old texture is kept so the test can see it destroyed; Unity's overloaded ==
				// reports a destroyed object as null.
				var shown = fragment.map.texture;
				game.Wait(6);
				Assert.True(shown == null);
				Assert.True(fragment.map.texture != null);
			}
		}

		[Fact]
		public void J16_TheTreasureOfTheLastFragmentGivesTheQuestResultAndItsGoldenEgg()
		{
			Site site = null;
			using (var game = Enter((a, g) =>
			{
				site = Obelisk(a, g);
				Rules.Weekly(g, a);
				// Every fragment is already filled, the treasure is tied to this obelisk, and a
				// shovel is given to dig it up.
				for (int i = 0; i < Rules.Fragments; i++) a.fragments[i] = Rules.Fragment;
				a.treasureObelisk = site.id;
				Rules.Give(a, ItemType.SHOVEL, 1, Rules.Loot());
			}))
			{
				// The player stands at the obelisk without opening it; the shovel is used from the
				// bag.
				Device.SetFix(site.coords.latitude, site.coords.longitude);
				game.Wait(11);
				game.Tap("MainMenuButton");
				game.Tap("MainMenuDialog(Clone)/Bag");
				Assert.True(game.Until(() => game.Shows("Shovel")), game.Screen);
				// Bag rows are searched in order for the one whose text reads "Shovel"; if none
				// does, the lookup past the end fails with a null reference.
				int n = 0;
				while (!Host.Find("Items/BagItem(Clone)[" + n + "]").GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text == "Shovel")) n++;
				game.Tap("Items/BagItem(Clone)[" + n + "]");
				game.Tap("UseItem/Use");
				Assert.True(game.Until(() => game.Shows("QuestResultScreen(Clone)")), game.Screen);
				// The weekly quest result lists 100 coins as loot.
				Assert.Contains("Loot \"Coins\"\n        Quantity \"+100\"", game.Screen);
				// The weekly quest is done and exactly one creature has hatched, the golden egg's.
				Assert.True(game.Read(a => a.weeklyDone && a.hatched.Count == 1));
				game.Tap("QuestResultScreen(Clone)/Close");
				// The quest's experience levels the player up; the egg comes once that notice is closed.
				Assert.True(game.Until(() => game.Shows("LevelUpPanel(Clone)"), 5), game.Screen);
				// Closing the level-up notice is what lets the golden egg panel open.
				game.Tap("LevelUpPanel(Clone)");
				Assert.True(game.Until(() => game.Shows("EggOpeningPanel(Clone)\n        EggGolden")), game.Screen);
				Assert.DoesNotContain("QuestResultScreen(Clone)", game.Screen);
			}
		}

		[Fact]
		public void J16_ADailyQuestDoneShowsItsResultWithoutAGoldenEgg()
		{
			using (var game = Enter((a, g) => Obelisk(a, g)))
			{
				// The first chest on the map is tapped by its object name after the device is
				// moved onto it.
				var chest = WorldContext.i.chestController.GetComponentsInChildren<ChestData>().First();
				Device.SetFix(chest.chest.coords.latitude, chest.chest.coords.longitude);
				game.Wait(11);
				game.Tap(chest.name);
				Assert.True(game.Until(() => game.Shows("ChestPanel(Clone)\n        Open")), game.Screen);
				game.Tap("ChestPanel(Clone)/Open");
				// Opening the chest completes the one-chest daily quest; the result can take up to
				// 15 to arrive.
				Assert.True(game.Until(() => game.Shows("QuestResultScreen(Clone)"), 15), game.Screen);
				Assert.Contains("Loot \"Master Ball\"\n        Quantity \"+5\"", game.Screen);
				Assert.Equal(1, game.Read(a => a.daily.progress));
				game.Tap("QuestResultScreen(Clone)/Close");
				// After a short wait, neither the result screen nor an egg panel is open: a daily
				// quest brings no golden egg.
				game.Wait(1);
				Assert.DoesNotContain("QuestResultScreen(Clone)", game.Screen);
				Assert.DoesNotContain("EggOpeningPanel(Clone)", game.Screen);
			}
		}

		[Fact]
		public void J16_AnObeliskOutOfReachRefusesAndGivesOneFragmentAWeek()
		{
			Site site = null;
			using (var game = Enter((a, g) => site = Obelisk(a, g)))
			{
				Visit(game, site);
				Assert.True(game.Until(() => Host.Find("Weekly/Get/Button") != null), game.Screen);
				// 0.001 degrees of latitude is about 111 m, enough for the obelisk to refuse as
				// too far away.
				Device.SetFix(site.coords.latitude + 0.001, site.coords.longitude);
				Assert.True(game.Until(() => game.Shows("The obelisk is too far away"), 15), game.Screen);
				Assert.Null(Host.Find("Weekly/Get/Button"));
				Device.SetFix(site.coords.latitude, site.coords.longitude);
				// Moving back within reach must clear the message and bring the button back.
				Assert.True(game.Until(() => !game.Shows("The obelisk is too far away"), 15), game.Screen);
				game.Tap("Weekly/Get/Button");
				Assert.True(game.Until(() => game.Shows("Fragment <")), game.Screen);
				game.Tap("ObeliskPanel(Clone)/Close");

				game.Tap(site.type + ":" + site.id);
				Assert.True(game.Until(() => game.Shows("ObeliskPanel(Clone)")), game.Screen);
				// A second fragment in the same week is refused and the count stays at 1.
				game.Tap("Weekly/Get/Button");
				Assert.True(game.Until(() => game.Shows("A new quest is not available yet")), game.Screen);
				Assert.Equal(1, game.Read(a => a.fragments.Count));
			}
		}
	}
}
