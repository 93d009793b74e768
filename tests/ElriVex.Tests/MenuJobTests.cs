/*
 * UI tests of the main menu and the panels it opens: creature storage and details, eggs and
 * incubators, the bag, the shop and the creadex. Each test enters as "alice", changes server state
 * either inside a lock on the server game or through Change, which also waits until the client's
 * profile shows the change, and then drives the screens by object paths. Row finds a list entry by
 * its visible text, L gives the localized message the client should show, OpenMenu and Confirm
 * wrap the menu and confirmation taps. Assertions then read the live server objects, such as
 * Account and the creatures returned by Add, to check what each tap did.
 */
using System;
using System.IO;
using System.Linq;
using ElriVex.Component.Localization;
using ElriVex.Main;
using GameServer;
using Gen;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>J21-J26: the main menu and the panels it opens, driven through the screens.</summary>
	public class MenuJobTests
	{
		/// <summary>Server state changed by the test reaches the client with the next map update.</summary>
		private static void Change(Game game, Action change, Func<bool> arrived)
		{
			// The lock keeps the change from interleaving with other code that locks the same
			// server game.
			lock (game.server.game)
			{
				change();
			}
			// arrived checks client-side state, so this waits up to 20 for the next map update to
			// carry the change.
			Assert.True(game.Until(arrived, 20), "no update arrived");
		}

		/// <summary>
		/// The returned creature is the server's own object, so later asserts on its level, alias
		/// or hp see what the client's requests did to it.
		/// </summary>
		private static Command.FUserCreature Add(Game game, Account a, CreatureType type, int level)
		{
			lock (game.server.game)
			{
				var creature = Rules.NewCreature(a, type, level);
				Rules.Register(a, creature);
				return creature;
			}
		}

		/// <summary>"path[n]": the first of the rows at the path that shows the text.</summary>
		private static string Row(string path, string text)
		{
			// Rows are tried as path[0], path[1] and so on until the first missing index, and the
			// first row with a Text exactly equal to text wins; otherwise it throws with the
			// printed scene.
			for (int n = 0; Host.Find(path + "[" + n + "]") != null; n++)
			{
				if (Host.Find(path + "[" + n + "]").GetComponentsInChildren<Text>().Any(t => t.text == text))
				{
					return path + "[" + n + "]";
				}
			}
			throw new InvalidOperationException("no row " + path + " shows " + text + "\n" + Host.Print());
		}

		private static string L(string key, params object[] args)
		{
			// Texts come from the client's own localization, so expected messages follow its
			// translations.
			return LocalizationManager.GetLocalizedValue(key, args);
		}

		private static void OpenMenu(Game game, string button)
		{
			// The menu button is tapped only when the dialog is not open yet.
			if (Host.Find("MainMenuDialog(Clone)") == null)
			{
				game.Tap("MainMenuButton");
			}
			game.Tap("MainMenuDialog(Clone)/" + button);
		}

		private static void Confirm(Game game)
		{
			// Confirmation dialogs get up to 5 to appear before Yes is tapped.
			Assert.True(game.Until(() => Host.Find("ModalDialog(Clone)/Yes") != null, 5), game.Screen);
			game.Tap("ModalDialog(Clone)/Yes");
		}

		[Fact]
		public void J21_TheMainMenuOpensItsPanelsAndChecksTheNewsWhenClosed()
		{
			using (var game = new Game())
			{
				game.Enter("alice");
				OpenMenu(game, "Creatures");
				Assert.True(game.Until(() => game.Shows("Name \"Fire Creature 25\"")), game.Screen);
				game.Tap("Storage(Clone)/Close");
				OpenMenu(game, "Bag");
				Assert.True(game.Until(() => game.Shows("Title \"Simple Ball\"")), game.Screen);
				game.Tap("ItemsPanel(Clone)/Close");
				OpenMenu(game, "Shop");
				Assert.True(game.Until(() => game.Shows("Name \"20 SIMPLE BALL\"")), game.Screen);
				game.Tap("ShopPanel(Clone)/Close");
				OpenMenu(game, "Creadex");
				Assert.True(game.Until(() => game.Shows("Count \"1 / 151\"")), game.Screen);
				game.Tap("CreadexPanel(Clone)/Close");

				OpenMenu(game, "WizardDuels");
				// WizardDuels is refused with the level message for level 5.
				Assert.True(game.Until(() => game.Shows(L("key.error.needHigherLevelForSofaBattles", 5))), game.Screen);

				// With a zero interval, closing the menu checks the news at once, and the news
				// body is shown.
				UserProfile.config.newsCheckIntervalSeconds = 0;
				game.Tap("MainMenuDialog(Clone)/Close");
				Assert.True(game.Until(() => game.Shows("Body \"Put runes on an altar to cast a spell.\"")), game.Screen);
				Assert.Null(Host.Find("MainMenuDialog(Clone)"));
			}
		}

		[Fact]
		public void J22_TheStorageListsSortsAndOpensACreatureToRenameFavourAndTransfer()
		{
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				var water = Add(game, a, CreatureType.MONSTER_WATER_1, 1);
				OpenMenu(game, "Creatures");
				// The new water creature brings the count to 2.
				Assert.True(game.Until(() => game.Shows("Counter \"2\"")), game.Screen);
				// In the default order, by CP, the fire creature comes first; the Sort button
				// switches the label to HP.
				Assert.True(game.Screen.IndexOf("Fire Creature 25") < game.Screen.IndexOf("Water Creature 1"), game.Screen);
				Assert.True(game.Shows("Label \"CP\""), game.Screen);
				game.Tap("CreaturesBottom/Sort");
				Assert.True(game.Shows("Label \"HP\""), game.Screen);

				game.Tap(Row("Grid/CreatureTile(Clone)", "Water Creature 1"));
				Assert.True(game.Until(() => Host.Find("CreatureDetailsScreen(Clone)") != null), game.Screen);
				Assert.True(game.Shows("MainSkill \"Water Bite\""), game.Screen);
				Assert.True(game.Shows("CP \"" + water.cp + "\""), game.Screen);

				// Saving an alias shows it as the name; saving an empty alias clears it to null
				// and the type name returns.
				game.Tap("Details/Rename");
				game.Type("CreatureAliasPanel(Clone)/Input", "Bubbles");
				game.Tap("CreatureAliasPanel(Clone)/Save");
				Assert.True(game.Until(() => game.Shows("Name \"Bubbles\"")), game.Screen);
				Assert.Equal("Bubbles", water.alias);
				game.Tap("Details/Rename");
				game.Type("CreatureAliasPanel(Clone)/Input", "");
				game.Tap("CreatureAliasPanel(Clone)/Save");
				Assert.True(game.Until(() => game.Shows("Name \"Water Creature 1\"")), game.Screen);
				Assert.Null(water.alias);

				// Yellow is tapped twice, half a second apart; the test expects the creature in
				// group 2 and Yellow shown as chosen.
				game.Tap("Favorite/Yellow");
				game.Wait(0.5f);
				game.Tap("Favorite/Yellow");
				Assert.True(game.Until(() => water.group == 2), game.Screen);
				Assert.True(game.Until(() => game.Shows("Yellow <chosen>")), game.Screen);

				game.Tap("UI/Menu");
				// Transferring after confirmation closes the details, drops the counter to 1 and
				// removes the creature from the account.
				game.Tap("Options/Transfer");
				Confirm(game);
				Assert.True(game.Until(() => Host.Find("CreatureDetailsScreen(Clone)") == null && game.Shows("Counter \"1\"")), game.Screen);
				Assert.DoesNotContain(a.creatures, c => c.id == water.id);
				Assert.False(game.Shows("Water Creature 1"), game.Screen);
			}
		}

		[Fact]
		public void J22_PowerUpAndEvolveAskFirstThenShowTheServersCreatureAndTheEvolveScreens()
		{
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				var water = Add(game, a, CreatureType.MONSTER_WATER_1, 1);
				// 100 candies are given through Change, which waits until the client's profile
				// shows exactly 100.
				Change(game, () => a.candies[CreatureType.MONSTER_WATER_1] = 100, () => UserProfile.avaUpdate.candies.ContainsKey(CreatureType.MONSTER_WATER_1) && UserProfile.avaUpdate.candies[CreatureType.MONSTER_WATER_1] == 100);
				OpenMenu(game, "Creatures");
				Assert.True(game.Until(() => game.Shows("Water Creature 1")), game.Screen);
				game.Tap(Row("Grid/CreatureTile(Clone)", "Water Creature 1"));
				Assert.True(game.Until(() => game.Shows("Candies \"100\"")), game.Screen);

				game.Tap("Details/PowerUp");
				Confirm(game);
				// Powering up raises the level to 2 and the details show the server's new CP.
				Assert.True(game.Until(() => water.level == 2 && game.Shows("CP \"" + water.cp + "\"")), game.Screen);
				Assert.Equal(300, a.dust);
				Assert.True(game.Shows("Dust \"300\""), game.Screen);

				game.Tap("EvolveRow/Evolve");
				Confirm(game);
				Assert.True(game.Until(() => water.name == CreatureType.MONSTER_WATER_2), game.Screen);
				// The evolve screens can take up to 30 to appear.
				Assert.True(game.Until(() => Host.Find("RegisterCreatureScreen(Clone)") != null, 30), game.Screen);
				Assert.True(game.Shows("Image <MONSTER_WATER_2>"), game.Screen);
				game.Tap("RegisterCreatureScreen(Clone)/Close");
				Assert.True(game.Until(() => game.Shows("Name \"Water Creature 2\"")), game.Screen);
				// 100 - 74 = 26 candies were spent on the power-up and the evolution together.
				Assert.Equal(74, a.candies[CreatureType.MONSTER_WATER_1]);
			}
		}

		[Fact]
		public void J22_PowerUpIsRefusedForAFaintedCreatureAndAboveThePlayersLevelLimit()
		{
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				var fire = a.creatures[0];
				OpenMenu(game, "Creatures");
				game.Tap(Row("Grid/CreatureTile(Clone)", "Fire Creature 25"));
				Assert.True(game.Until(() => game.Shows("Name \"Fire Creature 25\"") && Host.Find("Details/PowerUp") != null), game.Screen);
				game.Tap("Details/PowerUp");
				// Fire Creature 25 is already at the level the player allows, so power-up is
				// refused with no dialog.
				Assert.True(game.Until(() => game.Shows(L("key.error.creatureHasMaxLevelForUser"))), game.Screen);
				Assert.Null(Host.Find("ModalDialog(Clone)"));

				game.Tap("UI/Close");
				Assert.True(game.Until(() => Host.Find("Storage(Clone)") != null), game.Screen);
				lock (game.server.game)
				{
					// hp is set to 0 on the server; storage is closed and reopened so the list
					// shows it.
					fire.hp = 0;
				}
				game.Tap("Storage(Clone)/Close");
				OpenMenu(game, "Creatures");
				game.Wait(1);
				game.Tap(Row("Grid/CreatureTile(Clone)", "Fire Creature 25"));
				Assert.True(game.Until(() => game.Shows("HP \"HP 0 / ")), game.Screen);
				// Host.Tap returns false for the disabled button, yet the fainted-creature message
				// must still appear.
				Assert.False(Host.Tap("Details/PowerUp"), "the button shows disabled");
				Assert.True(game.Until(() => game.Shows(L("key.error.creatureIsDead"))), game.Screen);
				Assert.Null(Host.Find("ModalDialog(Clone)"));
				// The level stays at 5 after both refusals.
				Assert.Equal(5, fire.level);
			}
		}

		[Fact]
		public void J22_APotionHealsTheCreatureShownInTheDetails()
		{
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				var fire = a.creatures[0];
				lock (game.server.game)
				{
					// With hp 10 the potion heals 20 to 30, and the potion count goes from 5 to 4.
					fire.hp = 10;
				}
				OpenMenu(game, "Creatures");
				game.Wait(1);
				game.Tap(Row("Grid/CreatureTile(Clone)", "Fire Creature 25"));
				Assert.True(game.Until(() => game.Shows("HP \"HP 10 / ")), game.Screen);
				game.Tap("Details/Heal");
				Assert.True(game.Until(() => game.Shows("count \"×5\"")), game.Screen);
				game.Tap("usePotionPanel/Potions/PotionSlot(Clone)");
				Assert.True(game.Until(() => game.Shows("count \"×4\"")), game.Screen);
				Assert.Equal(30, fire.hp);
				game.Tap("usePotionPanel/Close");
				Assert.True(game.Until(() => game.Shows("HP \"HP 30 / ")), game.Screen);
			}
		}

		[Fact]
		public void J23_AnEggGoesIntoAChosenIncubatorFromTheEggsTabOrItsDetails()
		{
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				lock (game.server.game)
				{
					// Alice already has one 2 km egg; a 5 km egg and a three-use incubator are
					// added.
					Rules.Give(a, ItemType.EGG_KM_5, 1, Rules.Loot());
					Rules.Give(a, ItemType.INCUBATOR_3, 1, Rules.Loot());
				}
				var twoKm = a.eggs.Single(e => e.eggType == ItemType.EGG_KM_2);
				// Single requires exactly one non-roost 5 km egg.
				var fiveKm = a.eggs.Single(e => e.eggType == ItemType.EGG_KM_5 && !e.isEggForRoost);
				OpenMenu(game, "Creatures");
				game.Tap("EggsTab");
				Assert.True(game.Until(() => game.Shows("Counter \"4 / 9\"")), game.Screen);
				Assert.Null(Host.Find("EggSelectionTitle"));

				game.Tap("EggsBottom/Incubators");
				// The infinite incubator is picked from the list first; a roost egg is refused,
				// then the first simple egg starts hatching in it.
				Assert.True(game.Shows("Usages \"∞\""), game.Screen);
				game.Tap(Row("IncubatorSelection/List/IncubatorTile(Clone)", "∞"));
				game.Tap("RoostEggs/EggItem(Clone)");
				Assert.True(game.Until(() => game.Shows(L("key.error.eggOnlyRoost"))), game.Screen);
				game.Tap("SimpleEggs/EggItem(Clone)[0]");
				Assert.True(game.Until(() => twoKm.isHatching && Host.Find("EggSelectionTitle") == null), game.Screen);
				// The infinite incubator is the one whose usagesLeft is above 100000.
				Assert.Equal(a.incubators.Single(i => i.usagesLeft > 100000).incubatorId, twoKm.incubatorId);

				Assert.True(game.Until(() => Host.Find("SimpleEggs/EggItem(Clone)[2]") != null), game.Screen);
				game.Tap("SimpleEggs/EggItem(Clone)[2]");
				Assert.True(game.Until(() => game.Shows(L("key.startEgg.description.simple.notHatching"))), game.Screen);
				Assert.NotNull(Host.Find("EggDetails(Clone)/Egg/Egg5km"));
				Assert.Null(Host.Find("EggDetails(Clone)/Egg/Egg2km"));
				game.Tap("EggDetails(Clone)/Start");
				// The three-use incubator shows "3" usages and is picked from the egg details.
				Assert.True(game.Shows("Usages \"3\""), game.Screen);
				game.Tap(Row("EggDetails(Clone)/IncubatorSelection/List/IncubatorTile(Clone)", "3"));
				Assert.True(game.Until(() => fiveKm.isHatching && Host.Find("EggDetails(Clone)") == null), game.Screen);
			}
		}

		[Fact]
		public void J24_TheBagUsesIncenseDiscardsAndHealsAndRevivesThroughTheCreaturePicker()
		{
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				var water = Add(game, a, CreatureType.MONSTER_WATER_1, 1);
				lock (game.server.game)
				{
					Rules.Give(a, ItemType.INCENSE, 1, Rules.Loot());
					Rules.Give(a, ItemType.POTION_RESURRECTION_1, 1, Rules.Loot());
					a.creatures[0].hp = 10;
					water.hp = 0;
				}
				OpenMenu(game, "Bag");
				// Alice's 35 starting items plus the incense and the resurrection potion give 37
				// of 350.
				Assert.True(game.Until(() => game.Shows("Total \"37/350\"")), game.Screen);

				game.Tap(Row("Items/BagItem(Clone)", "Incense"));
				Assert.True(game.Shows("Name \"Incense\""), game.Screen);
				game.Tap("UseItem/Use");
				Assert.True(game.Until(() => a.buffs.Any(b => b.type == BuffType.INCENCE) && Host.Find("ItemsPanel(Clone)") == null), game.Screen);
				Assert.Equal(0, a.Count(ItemType.INCENSE));

				OpenMenu(game, "Bag");
				Assert.True(game.Until(() => game.Shows("Total \"36/350\"")), game.Screen);
				game.Wait(1);
				game.Tap(Row("Items/BagItem(Clone)", "Simple Ball") + "/Delete");
				Assert.True(game.Shows("Header \"Discard Simple Ball\""), game.Screen);
				// Plus raises the discard count to 2; discarding brings the balls to 28 and the
				// total from 36 to 34.
				game.Tap("Remove/Plus");
				Assert.True(game.Shows("Count \"2\""), game.Screen);
				game.Tap("Remove/Yes");
				Assert.True(game.Until(() => a.Count(ItemType.MAGIC_BALL_SIMPLE) == 28 && game.Shows("Total \"34/350\"")), game.Screen);

				game.Tap(Row("Items/BagItem(Clone)", "Potion"));
				Assert.True(game.Until(() => Host.Find("Grid/CreatureTile(Clone)") != null), game.Screen);
				game.Wait(1);
				// The potion picker lists only the hurt living creature, not the fainted one.
				Assert.Equal("Fire Creature 25", Host.Find("Grid/CreatureTile(Clone)[0]/Name").GetComponent<Text>().text);
				Assert.Null(Host.Find("Grid/CreatureTile(Clone)[1]"));
				game.Tap("CreaturesHealMain(Clone)/List/Grid/CreatureTile(Clone)");
				Assert.True(game.Until(() => a.creatures[0].hp == 30 && game.Shows("Count \"4\"")), game.Screen);
				game.Tap("CreaturesHealMain(Clone)/Close");

				Assert.True(game.Until(() => Host.Find("CreaturesHealMain(Clone)") == null), game.Screen);
				game.Tap(Row("Items/BagItem(Clone)", "Revive"));
				game.Wait(1);
				// The revive picker lists only the fainted creature, which is brought back to half
				// its total hp, rounded down.
				Assert.Equal("Water Creature 1", Host.Find("Grid/CreatureTile(Clone)[0]/Name").GetComponent<Text>().text);
				Assert.Null(Host.Find("Grid/CreatureTile(Clone)[1]"));
				game.Tap("CreaturesHealMain(Clone)/List/Grid/CreatureTile(Clone)");
				Assert.True(game.Until(() => water.hp == water.totalHp / 2), game.Screen);
				Assert.Equal(0, a.Count(ItemType.POTION_RESURRECTION_1));
			}
		}

		[Fact]
		public void J24_SuperVisionAndTheBoosterStartTheirBuffAShovelFindsNoTreasureAndABallIsNotUsedHere()
		{
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				lock (game.server.game)
				{
					Rules.Give(a, ItemType.SUPER_VISION, 1, Rules.Loot());
					Rules.Give(a, ItemType.EXPERIENCE_BOOSTER, 1, Rules.Loot());
					Rules.Give(a, ItemType.SHOVEL, 1, Rules.Loot());
				}
				// Each pass waits for the bag to show the item and none of the items used before,
				// so the list comes fresh from the server.
				var used = new System.Collections.Generic.List<string>();
				foreach (var item in new[] { "Super Vision", "Experience Booster", "Shovel" })
				{
					OpenMenu(game, "Bag");
					// The server's list, without the items used before.
					Assert.True(game.Until(() => game.Shows("Title \"" + item + "\"") && !used.Any(u => game.Shows("Title \"" + u + "\""))), game.Screen);
					used.Add(item);
					game.Tap(Row("Items/BagItem(Clone)", item));
					game.Tap("UseItem/Use");
					Assert.True(game.Until(() => Host.Find("ItemsPanel(Clone)") == null), game.Screen);
				}
				// The shovel finds no treasure at this spot, but it is still used up.
				Assert.True(game.Until(() => game.Shows(L("key.error.noTreasureHere"))), game.Screen);
				Assert.Contains(a.buffs, b => b.type == BuffType.SUPER_VISION);
				Assert.Contains(a.buffs, b => b.type == BuffType.EXPERIENCE_BOOSTER);
				Assert.Equal(0, a.Count(ItemType.SHOVEL));
				// The super vision center is compared to 52.52 at 3 decimal places.
				Assert.Equal(52.52, a.superVisionCenter.latitude, 3);

				OpenMenu(game, "Bag");
				Assert.True(game.Until(() => game.Shows("Title \"Simple Ball\"")), game.Screen);
				game.Tap(Row("Items/BagItem(Clone)", "Simple Ball"));
				// A ball cannot be used from the bag; no Use button is shown.
				Assert.True(game.Until(() => game.Shows(L("dialog.items.cannotUse"))), game.Screen);
				Assert.Null(Host.Find("UseItem/Use"));
			}
		}

		[Fact]
		public void J24_IncenseStillActiveAsksBeforeAnotherIsUsed()
		{
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				Change(game, () =>
				{
					Rules.Give(a, ItemType.INCENSE, 2, Rules.Loot());
					// The incense buff is active from now for 600000 ms, 10 minutes.
					a.buffs.Add(new Buff { type = BuffType.INCENCE, from = game.server.game.Now, until = game.server.game.Now + 600000 });
				}, () => UserProfile.avaUpdate.incenseLeftTime > 0);
				OpenMenu(game, "Bag");
				Assert.True(game.Until(() => game.Shows("Title \"Incense\"")), game.Screen);
				game.Tap(Row("Items/BagItem(Clone)", "Incense"));
				game.Tap("UseItem/Use");
				Assert.True(game.Until(() => game.Shows(L("key.modal.incenseActive"))), game.Screen);
				// Nothing is used until the warning is confirmed; then the count goes from 2 to 1.
				Assert.Equal(2, a.Count(ItemType.INCENSE));
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => a.Count(ItemType.INCENSE) == 1), game.Screen);
			}
		}

		[Fact]
		public void J25_TheShopSellsAnItemASaleSetAnUpgradeAndAnArtifact()
		{
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				// From 1000 coins: 20 balls for 20 leaves 980 (30 balls become 50), the starter
				// set for 100 leaves 880, and the bag upgrade for 200 leaves 680 with bagSize 400.
				Change(game, () => a.coins = 1000, () => UserProfile.avaUpdate.coins == 1000);
				OpenMenu(game, "Shop");
				Assert.True(game.Until(() => game.Shows("Coins \"1000\"") && game.Shows("Name \"20 SIMPLE BALL\"")), game.Screen);

				game.Tap(Row("CommonItems/ShopItem(Clone)", "20 SIMPLE BALL"));
				Assert.True(game.Shows("Price \"20\""), game.Screen);
				game.Tap("ItemDescription/Buy");
				Assert.True(game.Until(() => game.Shows("Coins \"980\"")), game.Screen);
				Assert.Equal(50, a.Count(ItemType.MAGIC_BALL_SIMPLE));
				Assert.True(game.Shows(L("key.notification.done")), game.Screen);

				game.Tap(Row("SaleSetItems/Container/ShopItem(Clone)", "STARTER SET"));
				Assert.True(game.Shows("Count \"x20\""), game.Screen);
				game.Tap("ItemDescription/Buy");
				Assert.True(game.Until(() => game.Shows("Coins \"880\"")), game.Screen);
				Assert.Equal(1, a.Count(ItemType.INCENSE));

				game.Tap(Row("UpgradeItems/ShopItem(Clone)", "BAG UPGRADE"));
				game.Tap("ItemDescription/Buy");
				Assert.True(game.Until(() => game.Shows("Coins \"680\"")), game.Screen);
				Assert.Equal(400, a.bagSize);

				game.Tap("Artifacts/ShopItem(Clone)[0]");
				game.Tap("ItemDescription/Buy");
				Assert.True(game.Until(() => a.artifacts.Count == 1), game.Screen);
				Assert.True(game.Until(() => game.Shows("Coins \"" + a.coins + "\"")), game.Screen);
				// The artifact's price is only checked as taking some coins below 680.
				Assert.True(a.coins < 680);
			}
		}

		[Fact]
		public void J25_TooFewCoinsOfferACoinPackWhichTheStoreRefusesUnpaidOrSellsWhenPaid()
		{
			// Console.Error is swapped for a StringWriter to catch the purchase failure log, and
			// restored in finally so a failed assert does not leave it captured.
			var log = new StringWriter();
			var stderr = Console.Error;
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				OpenMenu(game, "Shop");
				Assert.True(game.Until(() => game.Shows("Name \"HUNTER SET\"") && game.Shows("Name \"100 COINS\"")), game.Screen);
				game.Tap(Row("SaleSetItems/Container/ShopItem(Clone)", "HUNTER SET"));
				game.Tap("ItemDescription/Buy");
				Assert.True(game.Until(() => Host.Find("CoinsOffer") != null), game.Screen);
				Assert.True(game.Shows("Title \"550 COINS\""), game.Screen);
				// With 100 coins the hunter set is unaffordable, so a 550-coin pack is offered and
				// no coins are spent.
				Assert.Equal(100, a.coins);

				Console.SetError(log);
				try
				{
					game.Tap("CoinsOffer/Fit");
					Assert.True(game.Until(() => game.Shows(L("key.error.purchase", PurchaseFailureReason.PaymentDeclined))), game.Screen);
					Assert.True(game.Until(() => log.ToString().Contains("purchase of coins_550 failed: PaymentDeclined")), log.ToString());
				}
				finally
				{
					Console.SetError(stderr);
				}
				Assert.Equal(100, a.coins);
				Assert.Null(Host.Find("CoinsOffer"));

				int confirmed = Billing.confirmed.Count;
				// Once coins_100 is marked paid, buying it adds 100 coins and one more confirmed
				// purchase.
				Billing.MarkPaid("coins_100");
				game.Tap(Row("DonateItems/ShopItem(Clone)", "100 COINS"));
				Assert.True(game.Until(() => game.Shows("Coins \"200\"")), game.Screen);
				Assert.Equal(200, a.coins);
				Assert.Equal(confirmed + 1, Billing.confirmed.Count);
			}
		}

		[Fact]
		public void J25_AFullBagRefusesItemsButNotUpgrades()
		{
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				// A bag size of 35 equals alice's starting 35 items, so the bag is full.
				Change(game, () => { a.bagSize = 35; a.coins = 500; }, () => UserProfile.avaUpdate.isBagFull && UserProfile.avaUpdate.coins == 500);
				OpenMenu(game, "Shop");
				Assert.True(game.Until(() => game.Shows("Name \"20 SIMPLE BALL\"")), game.Screen);
				game.Tap(Row("CommonItems/ShopItem(Clone)", "20 SIMPLE BALL"));
				game.Tap("ItemDescription/Buy");
				Assert.True(game.Until(() => game.Shows(L("key.error.bagIsFull"))), game.Screen);
				Assert.Equal(500, a.coins);
				game.Tap("ItemDescription/Close");
				game.Tap(Row("UpgradeItems/ShopItem(Clone)", "BAG UPGRADE"));
				game.Tap("ItemDescription/Buy");
				// The upgrade adds 50 slots, 35 to 85, and costs 200 coins, 500 to 300.
				Assert.True(game.Until(() => a.bagSize == 85), game.Screen);
				Assert.Equal(300, a.coins);
			}
		}

		[Fact]
		public void J26_TheCreadexShowsSeenCreaturesAndAnEntrysEvolutionChain()
		{
			using (var game = new Game())
			{
				var a = game.Enter("alice");
				// Adding a level 5 Water Creature 2 brings the seen count to 2 of 151, and slot 1
				// shows its image.
				Add(game, a, CreatureType.MONSTER_WATER_2, 5);
				OpenMenu(game, "Creadex");
				Assert.True(game.Until(() => game.Shows("Count \"2 / 151\"")), game.Screen);
				Assert.Equal("MONSTER_WATER_2", Host.Find("Grid/Slot(Clone)[1]/Image").GetComponent<RawImage>().texture.name);
				game.Tap("Grid/Slot(Clone)[1]");
				Assert.True(game.Until(() => Host.Find("CreadexScreen(Clone)") != null), game.Screen);
				Assert.True(game.Shows("Title \"Water Creature 2\""), game.Screen);
				Assert.True(game.Shows("Index \"002\""), game.Screen);
				Assert.True(game.Shows(L("key.creadex.detail.caught", 1).ToUpper()), game.Screen);
				// The evolution chain shows three entries, counted as lines of the printed scene
				// that read ChainItem(Clone).
				Assert.Equal(3, Host.Print().Split('\n').Count(l => l.Trim() == "ChainItem(Clone)"));
				Assert.True(game.Shows("Label \"Water Creature 2\""), game.Screen);
				game.Tap("CreadexScreen(Clone)/Close");
				Assert.True(game.Until(() => Host.Find("CreadexScreen(Clone)") == null && Host.Find("CreadexPanel(Clone)/Grid") != null), game.Screen);
			}
		}
	}
}
