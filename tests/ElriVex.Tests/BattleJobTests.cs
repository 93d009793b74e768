/*
 * End-to-end tests of the arena and battle screens, plus one unit test of the battle input. Enter
 * builds a game whose account stands at an arena held by a red rival, and OpenArena taps that
 * arena on the map. Fight then walks the panel up to the running battle, and each test drives the
 * screens through taps, swipes and key presses. The tests check the screen text and read the
 * server's copy of the arena and the account. The last test builds the battle input by hand
 * through Attacker and checks how a press is classified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriVex.Arena;
using ElriVex.Command;
using ElriVex.Component.Marker;
using ElriVex.Data;
using ElriVex.Main;
using GameServer;
using Gen;
using UnityEngine;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>J17 and J18: arenas and the battle screen, driven through the screens, and the attacker's input.</summary>
	public class BattleJobTests
	{
		/// <summary>A new account of the blue alliance with two more creatures of the given level, standing at the arena nearest
		/// the start, which a rival of the red alliance holds with one creature of the given level; setup runs on the account last.</summary>
		private static Game Enter(out Site arena, int rivalLevel = 1, int myLevel = 10, Action<Account> setup = null)
		{
			// The account, the rival and the arena are all set up inside the callback given to
			// Enter, which receives the account and the server's game.
			var game = new Game();
			Site site = null;
			game.Enter("Walker", (a, g) =>
			{
				a.level = 5;
				a.alliance = AllianceType.BLUE;
				a.allianceSeen = true;
				// Adding these two creatures gives the account three creatures to fight with, the
				// tests assume the account starts with one.
				Rules.Register(a, Rules.NewCreature(a, CreatureType.MONSTER_FIRE_1, myLevel));
				Rules.Register(a, Rules.NewCreature(a, CreatureType.MONSTER_WATER_4, myLevel));
				var rival = new Account { userId = "rival", nickname = "Rival", alliance = AllianceType.RED, level = 7 };
				// The rival is a separate account that is never entered, only its creature guards
				// the arena.
				var defender = Rules.NewCreature(rival, CreatureType.MONSTER_WIND_7, rivalLevel);
				defender.isArenaDefender = true;
				// The arena is the first ARENA site that Map.Around returns for these fixed
				// coordinates.
				site = Map.Around(g, new GeoCoords { latitude = 52.52, longitude = 13.405 }, null).First(s => s.type == BuildingType.ARENA);
				var place = g.Place(site);
				// Clearing the defenders first makes the rival's creature the only one the arena
				// holds.
				place.defenders.Clear();
				place.defenders.Add(new KeyValuePair<Account, FUserCreature>(rival, defender));
				place.owner = AllianceType.RED;
				// Fixing the device at the arena's own coordinates puts the avatar within reach of
				// the arena.
				Device.SetFix(site.coords.latitude, site.coords.longitude);
				// Setup runs after everything else, so it can change the creatures registered
				// above.
				if (setup != null) setup(a);
			});
			// Arena gets whatever the callback stored in site.
			arena = site;
			return game;
		}

		/// <summary>Taps the building on the map once the map takes taps and the avatar is near it; the panel is there when the camera
		/// has zoomed to the building.</summary>
		private static void OpenArena(Game game, Site arena)
		{
			// A tap is only made once the game could show a dialog and the avatar is inside the
			// arena's activation radius.
			Assert.True(game.Until(() => GameContext.i.CanShowSuddenDialog() && !GameContext.i.locationManager.isFartherThanActivationRadius(arena.coords.toGroundLevel())), game.Screen);
			// Passing true also finds inactive buildings, and the building is matched by its site
			// id because the tap needs the object's name.
			var building = WorldContext.i.buildingController.GetComponentsInChildren<BuildingData>(true).First(b => b.building.id == arena.id);
			game.Tap(building.name);
			// Waiting for the camera to stop keeps the next tap from landing while the camera is
			// still zooming.
			Assert.True(game.Until(() => game.Shows("ArenaPanel(Clone)") && !GameContext.CameraMoving), game.Screen);
		}

		/// <summary>Taps the fight (a press and release on the creatures) once a second until the condition holds.</summary>
		private static bool TapUntil(Game game, Func<bool> condition, float seconds = 60)
		{
			// Each pass presses for 2 frames at the screen centre and then waits up to 1 s, so
			// seconds is also the number of taps.
			for (float t = 0; t < seconds; t += 1)
			{
				Host.Swipe(new Vector2(540, 900), new Vector2(540, 900), 2);
				if (game.Until(condition, 1)) return true;
			}
			return false;
		}

		/// <summary>From the arena panel to the battle screen with every creature that can fight, once the countdown is over.</summary>
		private static void Fight(Game game, Site arena)
		{
			OpenArena(game, arena);
			// The owner label shows the panel has loaded the rival's arena.
			Assert.True(game.Until(() => game.Shows("Owner \"Rival\"")), game.Screen);
			game.Tap("ArenaPanel(Clone)/Select");
			Assert.True(game.Until(() => game.Shows("Attackers\n")), game.Screen);
			game.Tap("Attackers/Fight");
			Assert.True(game.Until(() => game.Shows("CountDown \"3\"")), game.Screen);
			// A timer that starts with 5 means the countdown has ended and the round is running.
			Assert.True(game.Until(() => game.Shows("Timer \"5")), game.Screen);
		}

		[Fact]
		public void J17_AnArenaIsFoughtWonAndThenTakesADefender()
		{
			Site arena;
			using (var game = Enter(out arena))
			{
				// At level 10 against a level 1 defender, repeated base attacks are enough to win.
				Fight(game, arena);
				Assert.True(TapUntil(game, () => game.Shows("Title \"Victory!\"")), game.Screen);
				Assert.Contains("Defeated \"1\"", game.Screen);
				Assert.Contains("BonusAll\n        Value \"+100\"", game.Screen);
				// After a win the arena belongs to no alliance.
				Assert.Null(game.Read(a => game.server.game.Place(arena).owner));
				game.Tap("Result/Close");
				Assert.True(game.Until(() => game.Shows("WorldScreen(Clone)") && !game.Shows("BattleScreen(Clone)")), game.Screen);

				OpenArena(game, arena);
				game.Tap("ArenaPanel(Clone)/AddUnit");
				Assert.True(game.Until(() => game.Shows("Grid\n                  CreatureTile(Clone)")), game.Screen);
				game.Tap("Grid/CreatureTile(Clone)");
				game.Tap("ModalDialog(Clone)/Yes");
				// Waiting for the storage to close makes sure the server's owner is read after it
				// has taken the defender.
				Assert.True(game.Until(() => game.Shows("Owner \"Walker\"") && !game.Shows("Storage(Clone)")), game.Screen);
				Assert.Equal(AllianceType.BLUE, game.Read(a => game.server.game.Place(arena).owner));
				Assert.DoesNotContain("AddUnit", game.Screen);
			}
		}

		[Fact]
		public void J18_TapsAChargedAttackADodgeAChangeOfCreatureAndLeaving()
		{
			Site arena;
			// Both sides are level 30, so the rival's creature wins and the first creature falls
			// later in this test.
			using (var game = Enter(out arena, 30, 30))
			{
				Fight(game, arena);
				var attacker = Host.Find("World/Attacker").transform;
				// Since the condition is never met, this makes four taps about a second apart,
				// which builds energy for a charged attack.
				TapUntil(game, () => false, 4);
				// A 30-frame hold is long enough to start a charged attack, the two effect names
				// then show it charging and released.
				Host.Swipe(new Vector2(540, 900), new Vector2(540, 900), 30);
				Assert.True(game.Until(() => game.Shows("p_charge_slow_")), game.Screen);
				Assert.True(game.Until(() => game.Shows("p_charged_")), game.Screen);
				var before = attacker.position;
				// Each swipe moves the attacker on round the defender, away from where a hit in flight aims; a dodged charged
				// attack shows the popup in capitals, and the next hit may replace it within a second.
				Func<bool> dodged = () => game.Shows("Text \"Dodged!\"") || game.Shows("Text \"DODGED!\"");
				for (int i = 0; i < 20 && !dodged(); i++)
				{
					// Each side swipe goes from right to left and is followed by up to half a
					// second of waiting for the popup.
					Host.Swipe(new Vector2(900, 900), new Vector2(100, 900), 5);
					game.Until(dodged, 0.5f);
				}
				Assert.True(dodged(), game.Screen);
				// The swipes must have moved the Attacker object itself, not only shown the popup.
				Assert.NotEqual(before, attacker.position);

				// The rival is the stronger: the first creature falls and the next one steps in.
				Assert.True(game.Until(() => !game.Shows("Name \"Fire Creature 1\"")), game.Screen);
				game.Tap("Buttons/Change");
				Assert.True(game.Until(() => game.Shows("ChangePanel")), game.Screen);
				Assert.Contains("CreatureTile(Clone) (disabled)\n        Name \"Fire Creature 1\"", game.Screen);
				game.Tap("ChangePanel/List/CreatureTile(Clone)[2]");
				Assert.True(game.Until(() => game.Shows("CountDown \"3\"") && game.Shows("Name \"Fire Creature 25\"")), game.Screen);
				Assert.DoesNotContain("ChangePanel", game.Screen);

				game.Tap("Buttons/Leave");
				Assert.True(game.Until(() => game.Shows("Do you want to give up the battle?")), game.Screen);
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => game.Shows("Title \"Defeat\"")), game.Screen);
				Assert.Equal(AllianceType.RED, game.Read(a => game.server.game.Place(arena).owner));
				// The fallen creature's hp is read from the server's account, where it stays at 0
				// after the defeat.
				Assert.Equal(0, game.Read(a => a.creatures.Single(c => c.name == CreatureType.MONSTER_FIRE_1).hp));
				game.Tap("Result/Close");
				Assert.True(game.Until(() => game.Shows("WorldScreen(Clone)") && !game.Shows("BattleScreen(Clone)")), game.Screen);
			}
		}

		[Fact]
		public void J17_AProtectedArenaOrOneWithoutHealthyCreaturesIsNotFought()
		{
			Site arena;
			using (var game = Enter(out arena))
			{
				// Both changes to the server's arena are made under a lock on the server's game
				// object. Setting protectedUntil ahead of Now makes the panel show the arena as
				// protected.
				lock (game.server.game) game.server.game.Place(arena).protectedUntil = game.server.game.Now + 600000;
				OpenArena(game, arena);
				Assert.True(game.Until(() => game.Shows("Text \"This arena is protected\"")), game.Screen);
				Assert.Contains("Fight (disabled)\n          Protection", game.Screen);
				Assert.Contains("Select (disabled)", game.Screen);
				game.Tap("ArenaPanel(Clone)/Close");

				lock (game.server.game)
				{
					game.server.game.Place(arena).protectedUntil = 0;
					// With every creature at 0 hp, Select and Fight each fail with their own
					// message.
					foreach (var c in game.Me.creatures) c.hp = 0;
				}
				OpenArena(game, arena);
				game.Tap("ArenaPanel(Clone)/Select");
				Assert.True(game.Until(() => game.Shows("You have no healthy creatures to fight with")), game.Screen);
				Assert.DoesNotContain("Attackers\n", game.Screen);
				game.Tap("ArenaPanel(Clone)/Fight");
				Assert.True(game.Until(() => game.Shows("Creature cannot fight.")), game.Screen);
				Assert.DoesNotContain("BattleScreen", game.Screen);
			}
		}

		[Fact]
		public void J18_ALeaveCanBeCancelledAndARoundThatRunsOutEndsTheFightWithoutAsking()
		{
			Site arena;
			// The rival is level 1, but no taps are made here, so the round only ends when its
			// time runs out.
			using (var game = Enter(out arena, 1, 30))
			{
				Fight(game, arena);
				Host.KeyPress(KeyCode.Escape);
				Assert.True(game.Until(() => game.Shows("Do you want to give up the battle?")), game.Screen);
				game.Tap("ModalDialog(Clone)/No");
				Assert.True(game.Until(() => game.Shows("CountDown \"3\"")), game.Screen);
				// The round takes up to about a minute, so this wait gets 70 s.
				Assert.True(game.Until(() => game.Shows("Timer \"1\""), 70), game.Screen);
				Assert.True(game.Until(() => game.Shows("Title \"Defeat\"")), game.Screen);
				// A round that runs out ends in Defeat and opens no give-up dialog.
				Assert.DoesNotContain("ModalDialog", game.Screen);
				Assert.Equal(AllianceType.RED, game.Read(a => game.server.game.Place(arena).owner));
				// Escape on the result screen closes it and goes back to the map.
				Host.KeyPress(KeyCode.Escape);
				Assert.True(game.Until(() => game.Shows("WorldScreen(Clone)") && !game.Shows("BattleScreen(Clone)")), game.Screen);
			}
		}

		[Fact]
		public void J18_LeavingDuringTheCountdownGoesBackToTheMapWithoutAResult()
		{
			Site arena;
			// Water 4 starts at 1 hp, so a heal shows up as hp above 1.
			using (var game = Enter(out arena, setup: a => a.creatures.Single(c => c.name == CreatureType.MONSTER_WATER_4).hp = 1))
			{
				// The rival's creature has no model on the device and none in a bundle: the battle starts with the placeholder.
				GameContext.i.creaturesInit.defaults.RemoveAll(m => m.name == CreatureType.MONSTER_WIND_7.ToString());
				OpenArena(game, arena);
				game.Tap("ArenaPanel(Clone)/Select");
				Assert.True(game.Until(() => game.Shows("Attackers\n")), game.Screen);

				// An empty slot takes the third creature from its slot; tapped again, it opens the storage once: one opening sound
				// (the sound switch off and on stops those before). A heal of another creature there leaves the tile's hp alone.
				game.Tap("Attackers/List/CreatureTile(Clone)[3]");
				Assert.True(game.Until(() => game.Shows("Storage(Clone)") && Host.Find("Grid/CreatureTile(Clone)[2]") != null), game.Screen);
				game.Tap("Grid/CreatureTile(Clone)[2]");
				var tile = Host.Find("Attackers/List/CreatureTile(Clone)[3]").GetComponent<Controller.CreatureTileController>();
				Assert.True(game.Until(() => !game.Shows("Storage(Clone)") && tile.UserCreature != null && tile.UserCreature.name == CreatureType.MONSTER_FIRE_25), game.Screen);
				GameContext.i.audioController.SoundEnabled = false;
				GameContext.i.audioController.SoundEnabled = true;
				game.Tap("Attackers/List/CreatureTile(Clone)[3]");
				Assert.True(game.Until(() => game.Shows("Storage(Clone)") && Host.Find("Grid/CreatureTile(Clone)[2]") != null), game.Screen);
				// Exactly one source is playing the screen_open clip, so the second tap opened the
				// storage only once.
				Assert.Single(GameObject.Find("AudioController").GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "screen_open");
				game.Tap("Grid/CreatureTile(Clone)[1]/Heal");
				Assert.True(game.Until(() => game.Shows("usePotionPanel")), game.Screen);
				game.Tap("usePotionPanel/Potions/PotionSlot(Clone)");
				Assert.True(game.Until(() => game.Read(a => a.creatures.Single(c => c.name == CreatureType.MONSTER_WATER_4).hp) > 1), game.Screen);
				game.Tap("usePotionPanel/Close");
				Assert.True(game.Until(() => !game.Shows("usePotionPanel")), game.Screen);
				// The tile still shows the creature picked for slot 3 at full hp, and healing
				// Water 4 did not change it.
				Assert.Equal(tile.UserCreature.totalHp, tile.UserCreature.hp);
				game.Tap("Storage(Clone)/Close");
				Assert.True(game.Until(() => !game.Shows("Storage(Clone)")), game.Screen);
				game.Tap("Attackers/Fight");
				Assert.True(game.Until(() => game.Shows("CountDown \"3\"")), game.Screen);
				game.Tap("Buttons/Leave");
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => game.Shows("WorldScreen(Clone)") && !game.Shows("BattleScreen(Clone)")), game.Screen);
				game.Wait(3);
				Assert.DoesNotContain("Result", game.Screen);
				// Leaving during the countdown gives no result screen, and the server still keeps
				// the account's fight.
				Assert.NotNull(game.Read(a => a.session.fight));
			}
		}

		/// <summary>The attacker's input as the battle screen sets it up: the creature under its place in the battle world, with
		/// energy for one segment after four base attacks.</summary>
		private static AttackerController Attacker(out AttackerInputController input)
		{
			// The SmartCoroutine object has to exist before the controllers are built.
			new GameObject("SmartCoroutine", typeof(Util.SmartCoroutineRunner));
			var world = new GameObject("World", typeof(BattleWorldMarker));
			var place = new GameObject("Attacker", typeof(OnHitAnimator));
			place.transform.SetParent(world.transform, false);
			input = place.AddComponent<AttackerInputController>();
			var model = new GameObject("MONSTER_FIRE_1", typeof(Animator));
			model.transform.SetParent(place.transform, false);
			var ui = new GameObject("Ui");
			// Ui stays inactive until FillPlaceholders has filled it, so its components start up
			// with the placeholders already in place.
			ui.SetActive(false);
			var hud = ui.AddComponent<FighterInterface>();
			input.chargeBar = ui.AddComponent<ChargeProgressBar>();
			Host.FillPlaceholders(ui);
			ui.SetActive(true);
			var attacker = new AttackerController(model);
			// Each base attack adds 10 energy across 3 segments, and a hold of 0.5 s asks for a
			// charged attack.
			attacker.Init(hud, new FFightCreature { id = "a", hp = 10, totalHp = 10, mainSkillSpeed = 1, chargedSkillSpeed = 1, chargedSkillAim = true, holdTimeForChargedSkill = 0.5f,
				energySegments = 3, incomingEnergyOnAttack = 10 }, (charged, full) => { }, null, true);
			input.attacker = attacker;
			return attacker;
		}

		[Fact]
		public void APressIsABaseAttackUnlessItIsAWideSideSwipeOrAHoldWithASegmentOfEnergy()
		{
			// Engine.Reset clears the shared scene at the start and again in finally, so no test
			// sees another's objects.
			Engine.Reset();
			var dodges = new List<bool?>();
			Util.Observer<bool?>.GenericEventHandler record = dodges.Add;
			Util.EventBus.ARENA_DODGE.Subscribe(record);
			try
			{
				AttackerInputController input;
				var attacker = Attacker(out input);
				// Each press runs one frame more than the swipe takes, so the input has handled
				// the release.
				Action<Vector2, Vector2, int> press = (from, to, frames) => { Host.Swipe(from, to, frames); Engine.RunFrames(frames + 1); };

				press(new Vector2(500, 900), new Vector2(500, 900), 30);
				Assert.True(attacker.IsAttackingMain());
				// Waiting 1.1 s between attacks lets the previous base attack finish first.
				Engine.RunFor(1.1f);
				// A 100-pixel sideways move still counts as a base attack.
				press(new Vector2(500, 900), new Vector2(600, 900), 5);
				Assert.True(attacker.IsAttackingMain());
				Engine.RunFor(1.1f);
				press(new Vector2(500, 900), new Vector2(500, 400), 5);
				Assert.True(attacker.IsAttackingMain());
				// Each base attack posts a null dodge on ARENA_DODGE.
				Assert.Equal(new bool?[] { null, null, null }, dodges);
				// Three base attacks at 10 each give 30 energy.
				Assert.Equal(30, attacker.GetFighter().GetEnergy());

				Engine.RunFor(1.1f);
				// Wide side swipes make no attack. The swipe from the right posts true and the one
				// from the left posts false.
				press(new Vector2(900, 900), new Vector2(500, 900), 5);
				press(new Vector2(100, 900), new Vector2(500, 900), 5);
				Assert.False(attacker.IsAttacking());
				Assert.Equal(new bool?[] { null, null, null, true, false }, dodges);

				// A short 2-frame press makes a fourth base attack, which brings energy to 40.
				press(new Vector2(500, 900), new Vector2(500, 900), 2);
				Engine.RunFor(1.1f);
				press(new Vector2(500, 900), new Vector2(500, 900), 30);
				Assert.True(attacker.IsAttackingCharged());
				Assert.False(attacker.IsAttackingMain());
				// The charged attack takes 33 of the 40 energy, leaving 7.
				Assert.Equal(40 - 33, attacker.GetFighter().GetEnergy());
			}
			finally
			{
				// The handler is removed even when an assert fails, so a later test does not
				// record into this list.
				Util.EventBus.ARENA_DODGE.Unsubscribe(record);
				Engine.Reset();
			}
		}
	}
}
