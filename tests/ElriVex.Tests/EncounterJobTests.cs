/*
 * Plays the wild encounter and alliance jobs end to end. Each test uses a Game with its own
 * server, an account entered through it, and taps on panel paths, checking both the screen text
 * and the server's account state. MeetAtTower is the shared start for the encounter tests. It
 * waits out the startup delay, freezes the server clock, moves the device to the nearest elemental
 * tower and returns the encounter the server holds for the session. The alliance tests enter at
 * level 5 and wait for the alliance panel.
 */
using System.Linq;
using ElriVex.Controller;
using ElriVex.Main;
using Gen;
using UnityEngine;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>J19 and J20: a wild encounter at an elemental tower and the alliance choice, driven through the panels.</summary>
	public class EncounterJobTests
	{
		/// <summary>Walks to the elemental tower nearest the start and waits for its encounter; the server clock stops so that
		/// no new wild period brings another. The client drops an encounter offered in the first seconds after the start.</summary>
		private static GameServer.Encounter MeetAtTower(Game game, GameServer.Account account)
		{
			// The client drops encounters offered before encounterDelaySinceStartup, so the walk
			// starts only after it.
			Assert.True(game.Until(() => Time.realtimeSinceStartup > UserProfile.config.encounterDelaySinceStartup), game.Screen);
			long now = game.server.game.Now;
			// The clock now always returns the same instant, so the wild period never moves on.
			game.server.game.Clock = () => now;
			var start = new Command.GeoCoords { latitude = 52.52, longitude = 13.405 };
			// Buildings whose type is ELEMENTAL_FIRE or later in the enum count as towers, and the
			// one nearest the start is taken.
			var tower = GameServer.Map.Around(game.server.game, start, null).Where(s => s.type >= BuildingType.ELEMENTAL_FIRE).OrderBy(s => GameServer.Map.Distance(s.coords, start)).First();
			// Moving the device's position to the tower is what brings the encounter.
			Device.SetFix(tower.coords.latitude, tower.coords.longitude);
			Assert.True(game.Until(() => game.Shows("EncounterPanel(Clone)"), 30), game.Screen);
			// The encounter object the server keeps in the account's session.
			return account.session.encounter;
		}

		[Fact]
		public void J19_AWildEncounterTakesAHealedChosenCreatureAndIsGivenUp()
		{
			using (var game = new Game())
			{
				var account = game.Enter("hunter");
				var first = account.creatures[0];
				// A level 40 creature with 1 hp: the panel still picks it, and it needs healing.
				var strong = GameServer.Rules.NewCreature(account, CreatureType.MONSTER_WATER_1, 40);
				strong.hp = 1;
				lock (game.server.game) GameServer.Rules.Register(account, strong);
				var encounter = MeetAtTower(game, account);
				Assert.Contains("Name \"" + Component.Localization.LocalizedTitles.Creature(null, encounter.defender.name) + "\"", game.Screen);
				Assert.Contains("Cp \"CP " + encounter.defender.cp + "\"", game.Screen);
				game.Tap("EncounterPanel(Clone)/Notification/Fight");
				Assert.True(game.Until(() => game.Shows("CreatureTile(Clone)")), game.Screen);
				var tile = Host.Find("EncounterPanel(Clone)/Attacker/Creature/CreatureTile(Clone)").GetComponent<CreatureTileController>();
				Assert.Equal(strong.id, tile.GetId());

				game.Tap("EncounterPanel(Clone)/Attacker/Creature/CreatureTile(Clone)/Heal");
				Assert.True(game.Until(() => game.Shows("usePotionPanel")), game.Screen);
				game.Tap("usePotionPanel/Potions/PotionSlot(Clone)");
				// The heal is done once the creature's hp rises above 1 and the potion count is
				// down to four.
				Assert.True(game.Until(() => strong.hp > 1 && account.Count(ItemType.POTION_HEAL_1) == 4), game.Screen);
				game.Tap("usePotionPanel/Close");
				Assert.True(game.Until(() => !game.Shows("usePotionPanel")), game.Screen);

				// The tile opens the storage with the creatures that can fight, once the server's list has come.
				game.Tap("EncounterPanel(Clone)/Attacker/Creature/CreatureTile(Clone)");
				// Waits for the second grid tile, index 1, so both creatures have been listed.
				Assert.True(game.Until(() => game.Shows("Storage(Clone)") && Host.Find("Grid/CreatureTile(Clone)[1]") != null), game.Screen);
				var others = Host.Find("Storage(Clone)").GetComponentsInChildren<CreatureTileController>().Select(t => t.GetId()).ToList();
				// Sorted so the strong one comes last; exactly these two creatures are offered.
				Assert.Equal(new[] { first.id, strong.id }, others.OrderBy(id => id == strong.id));
				game.Tap("Grid/CreatureTile(Clone)[" + others.IndexOf(first.id) + "]");
				Assert.True(game.Until(() => !game.Shows("Storage(Clone)") && tile.GetId() == first.id), game.Screen);

				game.Tap("EncounterPanel(Clone)/Attacker/GiveUp");
				Assert.True(game.Until(() => game.Shows("Label \"Do you want to give up the encounter?\"")), game.Screen);
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => !game.Shows("EncounterPanel(Clone)") && account.session.encounter == null), game.Screen);
				// Giving up adds the encounter to the account's finished list.
				Assert.Contains(encounter.id, account.done);
			}
		}

		[Fact]
		public void J19_AWildEncounterIsFoughtOnTheBattleScreenToItsResult()
		{
			using (var game = new Game())
			{
				var account = game.Enter("hunter");
				var strong = GameServer.Rules.NewCreature(account, CreatureType.MONSTER_WATER_1, 40);
				lock (game.server.game) GameServer.Rules.Register(account, strong);
				var encounter = MeetAtTower(game, account);
				int exp = account.exp;
				game.Tap("EncounterPanel(Clone)/Notification/Fight");
				Assert.True(game.Until(() => game.Shows("CreatureTile(Clone)")), game.Screen);
				game.Tap("EncounterPanel(Clone)/Attacker/Fight");
				Assert.True(game.Until(() => game.Shows("BattleScreen(Clone)") && !game.Shows("EncounterPanel(Clone)"), 10), game.Screen);
				Assert.Equal(strong.id, encounter.attacker.id);
				// Taps the centre every 0.3 s, for up to 120 s, until the result's close button
				// appears.
				Assert.True(game.Until(() =>
				{
					Host.PointerDown(new Vector2(540, 900));
					Engine.Frame();
					Host.PointerUp(new Vector2(540, 900));
					game.Wait(0.3f);
					return Host.Find("BattleScreen(Clone)/Result/Close") != null;
				}, 120), game.Screen);
				Assert.Contains("Text \"You won!\"\n      Xp\n        Value \"+300\"", game.Screen);
				Assert.True(game.Until(() => account.session.encounter == null), game.Screen);
				// The 300 xp shown on screen is the same amount the server added.
				Assert.True(account.done.Contains(encounter.id) && account.exp == exp + 300);
				game.Tap("BattleScreen(Clone)/Result/Close");
				Assert.True(game.Until(() => game.Shows("WorldScreen(Clone)") && !game.Shows("BattleScreen") && game.Shows("Qty \"+300\"")), game.Screen);
			}
		}

		[Fact]
		public void J19_ACreatureThatRanAwayIsNotFought()
		{
			using (var game = new Game())
			{
				var account = game.Enter("hunter");
				MeetAtTower(game, account);
				game.Tap("EncounterPanel(Clone)/Notification/Fight");
				Assert.True(game.Until(() => game.Shows("CreatureTile(Clone)")), game.Screen);
				// With the session's encounter cleared on the server, the Fight tap finds nothing
				// to fight.
				lock (game.server.game) account.session.encounter = null;
				game.Tap("EncounterPanel(Clone)/Attacker/Fight");
				Assert.True(game.Until(() => game.Shows("Label \"The creature ran away\"") && !game.Shows("EncounterPanel(Clone)")), game.Screen);
				// Waits a second so that a battle screen opening late would still be caught.
				game.Wait(1);
				Assert.DoesNotContain("BattleScreen", game.Screen);
			}
		}

		[Fact]
		public void J20_AtLevelFiveTheRecommendedAllianceIsChosenWithItsBonus()
		{
			using (var game = new Game())
			{
				// Level 5 is set on entry so that the alliance panel comes up.
				var account = game.Enter("hunter", (a, g) => a.level = 5);
				int coins = account.coins;
				Assert.True(game.Until(() => game.Shows("SelectAlliancePanel(Clone)")), game.Screen);
				// The server's own recommendation, to compare with the panel's text and bonus.
				var recommended = GameServer.MapService.AllianceRequest(game.server.game);
				var side = recommended.recommendedType == AllianceType.RED ? "Red" : "Blue";
				Assert.Contains("Header \"Choose your alliance\"", game.Screen);
				Assert.Contains(side + "\n          Join\n            Text \"" + side + " alliance\"\n          Bonus \"Join now and get a bonus of " + recommended.bonus + "\"", game.Screen);
				// The other side is tried first; refusing its confirmation must leave the choice
				// open.
				game.Tap("SelectAlliancePanel(Clone)/" + (side == "Red" ? "Blue" : "Red") + "/Join");
				Assert.True(game.Until(() => game.Shows("Label \"Join this alliance? The choice cannot be changed.\"")), game.Screen);
				game.Tap("ModalDialog(Clone)/No");
				Assert.True(game.Until(() => !game.Shows("ModalDialog(Clone)")), game.Screen);
				game.Tap("SelectAlliancePanel(Clone)/" + side + "/Join");
				Assert.True(game.Until(() => game.Shows("Label \"Join this alliance? The choice cannot be changed.\"")), game.Screen);
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => UserProfile.userInfo.alliance == recommended.recommendedType && !game.Shows("SelectAlliancePanel(Clone)")), game.Screen);
				Assert.Equal(recommended.recommendedType, account.alliance);
				// Joining the recommended side adds its bonus to the coins.
				Assert.Equal(coins + recommended.bonus, account.coins);
			}
		}

		[Fact]
		public void J20_SkippingTheAllianceChoiceMarksItSeen()
		{
			using (var game = new Game())
			{
				var account = game.Enter("hunter", (a, g) => a.level = 5);
				Assert.True(game.Until(() => game.Shows("SelectAlliancePanel(Clone)")), game.Screen);
				game.Tap("SelectAlliancePanel(Clone)/Close");
				// Closing sets allianceSeen on the server, while the alliance stays unset on both
				// server and client.
				Assert.True(game.Until(() => account.allianceSeen && !game.Shows("SelectAlliancePanel(Clone)")), game.Screen);
				Assert.Null(account.alliance);
				Assert.Null(UserProfile.userInfo.alliance);
			}
		}
	}
}
