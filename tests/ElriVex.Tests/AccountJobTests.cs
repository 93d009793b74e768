/*
 * Drives the client's account-side screens against a game server running in the same process. Each
 * test makes an account with Enter, whose callback edits server state before the first map update.
 * It then taps and types by object path and waits with game.Until for text in the printed screen,
 * which also serves as the failure message. Server state is read through game.Read or changed
 * under a lock on game.server.game, because the running game also uses it. Fault queues one error
 * answer, and Idle, read by reflection, tells when no service call is in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ElriVex.Main;
using ElriVex.UI;
using GameServer;
using Gen;
using UnityEngine;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>J27-J32, J34 and J35: magic, wizard duels, the account screen, held objects, settings, the debug panel, sound and
	/// the service error paths, driven through the screens.</summary>
	public class AccountJobTests
	{
		/// <summary>
		/// Reads the static private processingCoroutine field of Service.Handler by reflection.
		/// Idle treats a null value as no call being processed, so steps can wait for a call to
		/// finish before asserting or queuing a fault.
		/// </summary>
		private static readonly FieldInfo Processing = typeof(Service.Services).Assembly.GetType("Service.Handler").GetField("processingCoroutine", BindingFlags.NonPublic | BindingFlags.Static);

		/// <summary>A new account in the world; setup runs on its server state before the first map update. The startup
		/// notices are dismissed.</summary>
		private static Game Enter(Action<Account, GameServer.Game> setup = null, bool testEnv = false)
		{
			var game = new Game();
			// A fresh client must reach the account creation screen before Enter can create the
			// account.
			Assert.True(game.Until(() => game.Shows("Create")), game.Screen);
			// IsTestEnv is static, so it is set on every entry; tests that do not ask for it get
			// false even after a test that turned it on.
			Options.IsTestEnv = testEnv;
			game.Enter("Walker", setup);
			return game;
		}

		private static bool Has(string path) { return Host.Find(path) != null; }

		private static bool Idle() { return Processing.GetValue(null) == null; }

		private static void OpenMenu(Game game, string button)
		{
			// The menu button is tapped only when the dialog is not already open, so the helper
			// works both from the map and while the menu is still open after a sub-screen closed.
			if (!Has("MainMenuDialog(Clone)")) game.Tap("MainMenuButton");
			game.Tap("MainMenuDialog(Clone)/" + button);
		}

		private static void Back(Game game, string closes)
		{
			// The wait ends once the named text leaves the printed screen, so the caller must name
			// something that only the closing screen shows.
			Host.KeyPress(KeyCode.Escape);
			Assert.True(game.Until(() => !game.Shows(closes)), game.Screen);
		}

		/// <summary>The next service call (the one the following tap makes, once the calls before it are done) is answered so.</summary>
		private static void Fault(Game game, int status, string cause)
		{
			// Right after a periodic map update (every 10 s), so that the next one does not take the fault.
			Assert.True(game.Until(() => Idle() && Time.realtimeSinceStartup - WorldJobTests.LastRequestTime() < 5), game.Screen);
			// Reaching this point means Idle held and the last map request was under 5 s old. At 3
			// s, for example, the next periodic update is still about 7 s away, so the following
			// tap is the first call to meet the queued fault.
			lock (game.server.game) game.server.game.faults.Enqueue(new ServiceError(status, cause));
		}

		private static void Hold(GameServer.Game game, Account a, BuildingType type)
		{
			// Takes the first site of the given type around these fixed coordinates; First throws
			// if there is none.
			var site = Map.Around(game, new Command.GeoCoords { latitude = 52.52, longitude = 13.405 }, null).First(s => s.type == type);
			var place = game.Place(site);
			// Creatures that already defend are skipped, so holding an arena and then a library
			// puts a different creature on each, and the account needs one free creature per hold.
			var creature = a.creatures.First(c => !c.isArenaDefender);
			creature.isArenaDefender = true;
			creature.isLibraryDefender = type == BuildingType.LIBRARY;
			// The defenders are replaced by this one creature and the owner becomes the account's
			// alliance, so the alliance must be set before Hold is called.
			place.defenders.Clear();
			place.defenders.Add(new KeyValuePair<Account, Command.FUserCreature>(a, creature));
			place.owner = a.alliance;
		}

		private static void AddCreature(Account a, CreatureType type)
		{
			// Registers a new creature of the type on the account, so a test has more creatures
			// than it started with to defend or fight.
			Rules.Register(a, Rules.NewCreature(a, type, 10));
		}

		[Fact]
		public void J27_MagicConvertsRunesAndPutsAndRemovesAnAltar()
		{
			// Three RUNE_1 runes are exactly enough for one conversion, which the check below
			// shows as 0 RUNE_1 and 1 RUNE_2 left; the altar later uses the recipe.
			using (var game = Enter((a, g) => { a.level = 5; a.allianceSeen = true; a.bag[ItemType.RUNE_1] = 3; a.recipes.Add(RecipeType.RECIPE_DOUBLE_DROP_FROM_STOPS_1); }))
			{
				OpenMenu(game, "Magic");
				Assert.True(game.Until(() => game.Shows("runesCountText \"3\"")), game.Screen);
				game.Tap("RuneRow(Clone)/Convert");
				Assert.True(game.Until(() => game.Shows("Label \"Done\"")), game.Screen);
				Assert.Equal(new[] { 0, 1 }, game.Read(a => new[] { a.Count(ItemType.RUNE_1), a.Count(ItemType.RUNE_2) }));
				Assert.Contains("recipeName \"Double Drop\"", game.Screen);

				game.Tap("Runes/PutAltar");
				Assert.True(game.Until(() => game.Shows("SelectRecipe(Clone)")), game.Screen);
				game.Tap("RecipeListPanel(Clone)/recipesList/RecipeRow(Clone)");
				Assert.True(game.Until(() => game.Shows("PutAltarPanel(Clone)")), game.Screen);
				game.Tap("PutAltarPanel(Clone)/Put");
				// The altar's map name is built from the user id. It must appear after the altar
				// is put and vanish after removal, and the magic dialog closes by itself once the
				// altar is put.
				var altar = "ALTAR:A" + game.Me.userId;
				Assert.True(game.Until(() => UserProfile.avaUpdate.altarCoords != null && game.Shows(altar)), game.Screen);
				Assert.DoesNotContain("MagicDialog(Clone)", game.Screen);

				OpenMenu(game, "Magic");
				Assert.True(game.Until(() => game.Shows("RemoveAltar")), game.Screen);
				game.Tap("Runes/RemoveAltar");
				Assert.True(game.Until(() => UserProfile.avaUpdate.altarCoords == null && game.Shows("PutAltar") && !game.Shows(altar)), game.Screen);
				Assert.Null(game.Read(a => a.altarCoords));
				Back(game, "MagicDialog(Clone)");
			}
		}

		[Fact]
		public void J27_MagicRefusesTooFewRunesAShortPasswordAndASecondAltar()
		{
			using (var game = Enter((a, g) => { a.level = 5; a.allianceSeen = true; a.bag[ItemType.RUNE_1] = 2; a.recipes.Add(RecipeType.RECIPE_PERSONAL_STOP_FIELD_1); }))
			{
				OpenMenu(game, "Magic");
				Assert.True(game.Until(() => game.Shows("runesCountText \"2\"")), game.Screen);
				Assert.Contains("Convert (disabled)", game.Screen);
				// The disabled Convert button is still tapped through Host; the refusal message
				// must appear and both runes must stay.
				Host.Tap("RuneRow(Clone)/Convert");
				Assert.True(game.Until(() => game.Shows("You need at least 3 runes to convert")), game.Screen);
				Assert.Equal(2, game.Read(a => a.Count(ItemType.RUNE_1)));

				game.Tap("Runes/PutAltar");
				game.Tap("RecipeListPanel(Clone)/recipesList/RecipeRow(Clone)");
				Assert.True(game.Until(() => game.Shows("PutAltarPanel(Clone)")), game.Screen);
				game.Tap("PutAltarPanel(Clone)/Shared");
				// A shared altar takes a password: three characters are refused and four are
				// accepted. After that, the server place is found under "A" plus the user id.
				game.Type("PutAltarPanel(Clone)/Password", "abc");
				game.Tap("PutAltarPanel(Clone)/Put");
				Assert.True(game.Until(() => game.Shows("The password needs at least 4 characters")), game.Screen);
				game.Type("PutAltarPanel(Clone)/Password", "abcd");
				game.Tap("PutAltarPanel(Clone)/Put");
				Assert.True(game.Until(() => UserProfile.avaUpdate.altarCoords != null), game.Screen);
				var place = game.Read(a => game.server.game.places["A" + a.userId]);
				Assert.True(place.shared);
				Assert.Equal(RecipeType.RECIPE_PERSONAL_STOP_FIELD_1, place.recipe);
				Assert.NotNull(place.passwordHash);

				OpenMenu(game, "Magic");
				game.Tap("RecipesTab");
				game.Tap("Recipes/recipesList/RecipeRow(Clone)");
				Assert.True(game.Until(() => game.Shows("You already have an altar")), game.Screen);
				Assert.DoesNotContain("PutAltarPanel(Clone)", game.Screen);
			}
		}

		[Fact]
		public void J28_WizardDuelFromTheLobbyToItsResultAndTheLimitEnhanced()
		{
			// A fire creature is added so the lobby has an attacker to list. The limit of 5
			// charges rises to 10 for a 50-coin price.
			using (var game = Enter((a, g) => { a.level = 5; a.allianceSeen = true; AddCreature(a, CreatureType.MONSTER_FIRE_1); }))
			{
				OpenMenu(game, "WizardDuels");
				Assert.True(game.Until(() => game.Shows("charges \"5 / 5\"")), game.Screen);
				game.Tap("Main/Enhance");
				Assert.True(game.Until(() => game.Shows("Price \"50\"")), game.Screen);
				game.Tap("EnhanceLimit/Buy");
				Assert.True(game.Until(() => game.Shows("charges \"10 / 10\"")), game.Screen);
				Assert.Contains("Enhance (disabled)", game.Screen);
				Assert.Equal(50, game.Read(a => a.coins));

				game.Tap("Main/Fight");
				Assert.True(game.Until(() => game.Shows("Attackers") && game.Shows("Fire Creature 1")), game.Screen);
				game.Tap("Attackers/Start");
				Assert.True(game.Until(() => game.Shows("LookingForOpponent")), game.Screen);
				var wizard = game.Read(a => a.session.fight.defenderNickname);
				Assert.True(game.Until(() => game.Shows(wizard) && game.Shows("BattleScreen")), game.Screen);
				// Waits for the battle timer text to start with 5; leaving and confirming must
				// then end in a loss that uses one charge.
				Assert.True(game.Until(() => game.Shows("Timer \"5")), game.Screen);
				game.Tap("Buttons/Leave");
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => game.Shows("You lost the wizard battle")), game.Screen);
				Assert.Equal(1, game.Read(a => a.wizardUsed));
			}
		}

		[Fact]
		public void J28_WizardDuelsNeedTheLevelALiveCreatureAndEnhanceOnce()
		{
			using (var game = Enter((a, g) => { a.level = 4; }))
			{
				OpenMenu(game, "WizardDuels");
				Assert.True(game.Until(() => game.Shows("Wizard battles are open from level 5")), game.Screen);
				Assert.DoesNotContain("WizardBattlesScreen", game.Screen);
			}
			// A second fresh game has a high enough level but every creature at zero health, so
			// the fight is refused while the limit can still be raised once.
			using (var game = Enter((a, g) => { a.level = 5; a.allianceSeen = true; a.creatures.ForEach(c => c.hp = 0); }))
			{
				OpenMenu(game, "WizardDuels");
				Assert.True(game.Until(() => game.Shows("charges \"5 / 5\"")), game.Screen);
				game.Tap("Main/Fight");
				Assert.True(game.Until(() => game.Shows("You have no healthy creatures to fight with")), game.Screen);
				Assert.Null(Host.Find("Attackers/Start"));
				game.Tap("Main/Enhance");
				game.Tap("EnhanceLimit/Buy");
				Assert.True(game.Until(() => game.Shows("Enhance (disabled)")), game.Screen);
				// A second Enhance, tapped through Host past the disabled button, must be refused
				// and leave the limit at 10.
				Host.Tap("Main/Enhance");
				Assert.True(game.Until(() => game.Shows("The battle limit is already raised")), game.Screen);
				Assert.Equal(10, game.Read(a => a.wizardLimit));
				Back(game, "WizardBattlesScreen");
			}
		}

		[Fact]
		public void J29_AccountScreenArtifactsJournalNicknameAndStyle()
		{
			using (var game = Enter((a, g) =>
			{
				a.artifacts.AddRange(new[] { ArtifactName.ARTIFACT_TELEPATHY_1, ArtifactName.ARTIFACT_EXPERIENCE_2 });
				a.worn.Add(ArtifactName.ARTIFACT_EXPERIENCE_2);
				Rules.Journal(g, a, EventLogType.WIZARD_BATTLE_LIMIT_ENHANCED, null, LogDetailsType.COINS, 50);
			}))
			{
				game.Tap("AvaSmallPanel(Clone)/Avatar");
				Assert.True(game.Until(() => game.Shows("AccountScreen(Clone)")), game.Screen);
				Assert.Contains("userName \"Walker\"", game.Screen);
				Assert.Contains("userLevel \"Level 1\"", game.Screen);

				game.Tap("AccountScreen(Clone)/MenuButton");
				game.Tap("Menu/Artifacts");
				Assert.True(game.Until(() => game.Shows("title \"Telepathy 1\"") && game.Shows("title \"Wisdom 2\"")), game.Screen);
				// The first slot is Telepathy 1, as its description and removal prompt confirm.
				// Removing it leaves only the worn Experience 2 and brings the dust to 700.
				game.Tap("allArtifactsGrid/ArtifactSlot(Clone)");
				Assert.Contains("descriptionLong \"Shows creatures farther away. Level 1 of this artifact.\"", game.Screen);
				Back(game, "descriptionLong");
				game.Tap("allArtifactsGrid/ArtifactSlot(Clone)/Delete");
				Assert.Contains("Remove Telepathy 1? You get 200 dust.", game.Screen);
				game.Tap("Remove/Confirm");
				Assert.True(game.Until(() => !game.Shows("Telepathy 1")), game.Screen);
				Assert.Equal(new[] { ArtifactName.ARTIFACT_EXPERIENCE_2 }, game.Read(a => a.artifacts.ToArray()));
				Assert.Equal(700, game.Read(a => a.dust));
				game.Tap("DollTab");
				Back(game, "ArtifactsPanel(Clone)");

				game.Tap("AccountScreen(Clone)/MenuButton");
				game.Tap("Menu/Journal");
				Assert.True(game.Until(() => game.Shows("description \"Wizard battle limit raised for 50 coins\"")), game.Screen);
				Back(game, "JournalPanel(Clone)");

				game.Tap("AccountScreen(Clone)/userName");
				// Two characters are refused as they are typed, and Save stays disabled, before a
				// valid nickname is saved to both the client profile and the server account.
				game.Type("NicknamePanel/Input", "ab");
				Assert.Contains("error \"The nickname is too short\"", game.Screen);
				Assert.Contains("Save (disabled)", game.Screen);
				game.Type("NicknamePanel/Input", "Wanderer");
				game.Tap("NicknamePanel/Save");
				Assert.True(game.Until(() => UserProfile.userInfo.nickname == "Wanderer" && !game.Shows("NicknamePanel")), game.Screen);
				Assert.Equal("Wanderer", game.Read(a => a.nickname));
				Assert.Contains("userName \"Wanderer\"", game.Screen);

				game.Tap("AccountScreen(Clone)/MenuButton");
				game.Tap("Menu/Style");
				Assert.True(game.Until(() => game.Shows("AvatarCustomizationScreen(Clone)")), game.Screen);
				game.Tap("Setup/Tabs/Race");
				Assert.Contains("assasinMale(Clone)", game.Screen);
				game.Tap("Setup/Submit");
				Assert.True(game.Until(() => Has("AccountScreen(Clone)/avatarContainer/assasinMale(Clone)") && !Has("AvatarCustomizationScreen(Clone)")), game.Screen);
				// After the race tab and Submit, the low three bits of the stored avatar value
				// must be 2, and the client's appearance value must equal the server's.
				Assert.Equal(2, game.Read(a => a.avatar) & 7);
				Assert.Equal(UserProfile.userInfo.avatarAppearanceDetails, game.Read(a => a.avatar));
				Back(game, "AccountScreen(Clone)");
			}
		}

		[Fact]
		public void J29_BuddyIsChosenFromTheStorageAndShownOnItsPanel()
		{
			using (var game = Enter())
			{
				game.Tap("AvaSmallPanel(Clone)/Avatar");
				Assert.True(game.Until(() => game.Shows("AccountScreen(Clone)")), game.Screen);
				game.Tap("AccountScreen(Clone)/MenuButton");
				game.Tap("Menu/Buddy");
				Assert.True(game.Until(() => game.Shows("Storage(Clone)") && game.Shows("CreatureTile(Clone)")), game.Screen);
				game.Tap("Grid/CreatureTile(Clone)");
				// Tapping a tile sets the buddy, closes the storage and returns to the account
				// screen. The buddy name in the client profile must equal that of the server
				// creature.
				Assert.True(game.Until(() => UserProfile.avaUpdate.buddy != null && game.Shows("AccountScreen(Clone)") && !game.Shows("Storage(Clone)")), game.Screen);
				var buddy = game.Read(a => a.creatures.Single(c => c.id == a.buddyId));
				Assert.Equal(buddy.name, UserProfile.avaUpdate.buddy.creature);

				game.Tap("AccountScreen(Clone)/MenuButton");
				game.Tap("Menu/Buddy");
				Assert.True(game.Until(() => game.Shows("BuddyPanel(Clone)") && game.Shows("progressText \"0 / 2 km\"")), game.Screen);
				game.Tap("BuddyPanel(Clone)/Change");
				Assert.True(game.Until(() => game.Shows("You will lose your buddy's walking progress. Continue?")), game.Screen);
				game.Tap("ModalDialog(Clone)/No");
				Back(game, "BuddyPanel(Clone)");
				Assert.True(game.Until(() => game.Shows("AccountScreen(Clone)")), game.Screen);
			}
		}

		[Fact]
		public void J30_HeldObjectsCollectTributeRemasterAndGoToAnArena()
		{
			using (var game = Enter((a, g) =>
			{
				a.level = 5;
				a.alliance = AllianceType.BLUE;
				AddCreature(a, CreatureType.MONSTER_WATER_4);
				AddCreature(a, CreatureType.MONSTER_WIND_7);
				// The two holds take two different free creatures, and the alliance set above
				// becomes each place's owner.
				Hold(g, a, BuildingType.ARENA);
				Hold(g, a, BuildingType.LIBRARY);
				// remasterFrom is a time. An early one like 1 makes Remaster available, while the
				// next test sets it to now and the button is missing.
				a.remasterFrom = 1;
				a.artifacts.Add(ArtifactName.ARTIFACT_CHANGE_SPECIALIZATION_1);
				a.worn.Add(ArtifactName.ARTIFACT_CHANGE_SPECIALIZATION_1);
			}))
			{
				OpenMenu(game, "ActiveObjects");
				Assert.True(game.Until(() => game.Shows("arenaCount \"1\"") && game.Shows("libraryCount \"1\"")), game.Screen);
				Assert.Contains("tributeCoins \"10\"", game.Screen);
				// The client's coin count before collecting is the base; the server must then hold
				// exactly 10 more.
				int coins = UserProfile.avaUpdate.coins;
				game.Tap("ActiveObjectsList(Clone)/Tribute");
				Assert.True(game.Until(() => game.Shows("Tribute (disabled)") && game.Shows("\"+10\"")), game.Screen);
				Assert.Equal(coins + 10, game.Read(a => a.coins));

				// One string per creature, its main skill and attacker flag, read from the server
				// and compared index by index before and after.
				Func<string[]> skills = () => game.Read(a => a.creatures.Select(c => c.mainSkill + " " + c.isAttacker).ToArray());
				var before = skills();
				Assert.True(game.Until(() => game.Shows("Remaster")), game.Screen);
				game.Tap("ActiveObjectsList(Clone)/Remaster");
				Assert.True(game.Until(() => game.Shows("Storage(Clone)") && game.Shows("CreatureTile(Clone)")), game.Screen);
				game.Tap("Grid/CreatureTile(Clone)");
				Assert.True(game.Until(() => game.Shows("RemasterPanel(Clone)")), game.Screen);
				game.Tap("RemasterPanel(Clone)/SelectSpec");
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => game.Shows("selectedSpec")), game.Screen);
				game.Tap("RemasterPanel(Clone)/SelectMain");
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => game.Shows("Confirm") && game.Shows("selectedMain")), game.Screen);
				Assert.Null(Host.Find("RemasterPanel(Clone)/SelectCharged"));
				var after = skills();
				var changed = Enumerable.Range(0, after.Length).Where(i => after[i] != before[i]).ToList();
				// Exactly one creature must change, and in both words: Zip pairs the old and new
				// words, and All requires every pair to differ. The change is already on the
				// server before Confirm is tapped.
				Assert.Single(changed);
				Assert.True(after[changed[0]].Split(' ').Zip(before[changed[0]].Split(' '), (x, y) => x != y).All(d => d), before[changed[0]] + " -> " + after[changed[0]]);
				game.Tap("RemasterPanel(Clone)/Confirm");
				Assert.True(game.Until(() => !game.Shows("Storage(Clone)") && !game.Shows("RemasterPanel(Clone)") && Host.Find("ActiveObjectsList(Clone)/Remaster") == null), game.Screen);

				game.Tap("arenaList/LiveArena(Clone)");
				Assert.True(game.Until(() => !game.Shows("ActiveObjectsList(Clone)") && !game.Shows("MainMenuDialog(Clone)") && game.Shows("ArenaPanel(Clone)")), game.Screen);
			}
		}

		[Fact]
		public void J30_TributeAndRemasterWaitForTheirTime()
		{
			// A remasterFrom of the current server time hides Remaster, and the newly held library
			// has no tribute yet.
			using (var game = Enter((a, g) => { a.alliance = AllianceType.BLUE; Hold(g, a, BuildingType.LIBRARY); a.remasterFrom = g.Now; }))
			{
				OpenMenu(game, "ActiveObjects");
				Assert.True(game.Until(() => game.Shows("libraryCount \"1\"")), game.Screen);
				Assert.Contains("Tribute (disabled)", game.Screen);
				Host.Tap("ActiveObjectsList(Clone)/Tribute");
				Assert.True(game.Until(() => game.Shows("There is no tribute to collect")), game.Screen);
				Assert.Null(Host.Find("ActiveObjectsList(Clone)/Remaster"));
				Back(game, "ActiveObjectsList(Clone)");
			}
		}

		[Fact]
		public void J31_SettingsTogglesLanguageLicenceAndDevInfo()
		{
			using (var game = Enter(testEnv: true))
			{
				OpenMenu(game, "Settings");
				Assert.True(game.Until(() => game.Shows("SvnServer \"" + GameServer.Server.Revision + "\"")), game.Screen);
				Assert.Contains("nickname \"Walker\"", game.Screen);
				Assert.Contains("PortalHost \"" + Options.portalHost + "\"", game.Screen);
				Assert.Contains("SvnClient \"1\"", game.Screen);
				Assert.Contains("Device [on]", game.Screen);

				game.Tap("SettingsPanel(Clone)/musicToggle");
				game.Tap("SettingsPanel(Clone)/soundsToggle");
				game.Tap("vibrationRow/vibrationToggle");
				game.Tap("batterySaverRow/batterySaverToggle");
				Assert.True(EnergySaver.i.IsEnabled());
				// Of the four toggles, only music and sound are stored on the server account, both
				// as False; vibration and battery saving are checked on the client.
				Assert.True(game.Until(() => game.Read(a => a.options.Count) == 2), game.Screen);
				Assert.Equal("False", game.Read(a => a.options["Music"]));
				Assert.Equal("False", game.Read(a => a.options["Sound"]));
				Assert.False(GameContext.i.audioController.MusicEnabled || GameContext.i.audioController.SoundEnabled || GameContext.i.audioController.IsVibration);
				Assert.Contains("musicToggle [off]", game.Screen);

				game.Tap("SettingsPanel(Clone)/Language");
				Assert.Contains("LanguageOption(Clone) [on]\n", game.Screen);
				Assert.Contains("Label \"English\"", game.Screen);
				Back(game, "LanguageOption(Clone)");

				game.Tap("SettingsPanel(Clone)/Licence");
				Assert.True(game.Until(() => game.Shows("LicenceDialog(Clone)")), game.Screen);
				Assert.DoesNotContain("Accept", game.Screen);
				game.Tap("LicenceDialog(Clone)/Close");
				Back(game, "SettingsPanel(Clone)");

				game.Restart();
				Assert.True(game.Until(() => WorldContext.i != null && WorldContext.i.IsLoaded()), game.Screen);
				Assert.False(GameContext.i.audioController.MusicEnabled);
			}
		}

		[Fact]
		public void J32_DebugPanelCheatsChangeTheAccount()
		{
			using (var game = Enter(testEnv: true))
			{
				game.Tap("AvaSmallPanel(Clone)/Debug");
				Assert.True(game.Until(() => game.Shows("Text \"Scout (3)\"")), game.Screen);
				// The cheats are tapped in turn, and each service call must finish before the
				// next, so the later asserts see every change; a timeout names the button.
				foreach (var button in new[] { "AddCoins", "AddDust", "AddRunes", "AddRecipes", "AddFood", "AddLure", "AddEgg", "AddCandies", "AddExp", "LevelUp",
					"AddExistingCreatures", "AddLogEvents", "ChangeDailyQuest", "RadiusSpell", "SlugSpell", "ProtectArenaSpell", "KillCreature" })
				{
					game.Tap("DebugPanel(Clone)/" + button);
					Assert.True(game.Until(Idle), button + "\n" + game.Screen);
				}
				var a = game.Me;
				// The server account is read once all calls are done, and the client profile must
				// report the same coins, dust and level, with three recipes.
				Assert.True(a.coins >= 1100 && a.dust >= 30500 && a.level >= 3, a.coins + " " + a.dust + " " + a.level);
				Assert.Equal(new[] { a.coins, a.dust, a.level, 3 }, new[] { UserProfile.avaUpdate.coins, UserProfile.avaUpdate.dust, UserProfile.avaUpdate.level, UserProfile.avaUpdate.recipes.Count });
				Assert.Contains(UserProfile.avaUpdate.buffs, b => b.buffType == BuffType.ACTIVATION_RADIUS_IMPROVE);
				Assert.Equal(10, a.Count(ItemType.RUNE_6));
				Assert.Equal(5, a.Count(ItemType.LURE));
				Assert.Equal(5, a.Count(ItemType.FOOD_CATCH_CHANCE));
				Assert.Equal(2, a.creatures.Count);
				Assert.All(a.creatures, c => Assert.Equal(0, c.hp));
				Assert.True(a.slugUntil > game.server.game.Now);
				Assert.Equal(QuestType.CHAIN_OF_STOP, a.daily.type);
				Assert.True(a.journal.Count >= Enum.GetValues(typeof(EventLogType)).Length);

				game.Tap("DebugPanel(Clone)/AddCreature");
				Assert.True(game.Until(() => game.Shows("Label \"Done: ")), game.Screen);
				game.Tap("DebugPanel(Clone)/StopFieldSpell");
				Assert.True(game.Until(() => game.Shows("Label \"Result: ")), game.Screen);
				game.Tap("DebugPanel(Clone)/OpenMapFragment");
				Assert.True(game.Until(() => game.Shows("Label \"Open map fragment: ")), game.Screen);
				game.Tap("DebugPanel(Clone)/Scout");
				Assert.True(game.Until(() => game.Shows("Proceed to long tap on the map...") && !game.Shows("DebugPanel(Clone)")), game.Screen);
			}
		}

		[Fact]
		public void J34_MusicAndSoundFollowTheSettings()
		{
			using (var game = Enter((a, g) => { a.level = 5; a.allianceSeen = true; }))
			{
				// Gives the last playing AudioSource on the AudioController object whose clip has
				// the given name, or null. Music is checked by volume, sound effects by whether
				// they play.
				Func<string, AudioSource> playing = clip => GameObject.Find("AudioController").GetComponents<AudioSource>().LastOrDefault(s => s.isPlaying && s.clip.name == clip);
				Assert.True(game.Until(() => playing("music_common") != null && playing("music_common").volume == 1f), game.Screen);
				OpenMenu(game, "Settings");
				Assert.NotNull(playing("list_open"));
				game.Tap("SettingsPanel(Clone)/musicToggle");
				// A condition that is never true makes Until just let 0.1 s pass, giving the music
				// volume time to reach 0.
				game.Until(() => false, 0.1f);
				Assert.Equal(0f, playing("music_common").volume);
				game.Tap("SettingsPanel(Clone)/soundsToggle");
				Assert.Null(playing("list_open"));
				game.Tap("SettingsPanel(Clone)/Close");
				game.Tap("MainMenuDialog(Clone)/WizardDuels");
				Assert.True(game.Until(() => playing("music_active_objects") != null), game.Screen);
				// After 2.5 s the common music must be gone and the duel music must play at volume
				// 0, since music is still off; with sounds off, its opening sound must not play.
				game.Until(() => false, 2.5f);
				Assert.Null(playing("music_common"));
				Assert.Equal(0f, playing("music_active_objects").volume);
				Assert.Null(playing("screen_open"));

				game.Tap("Main/Close");
				Assert.True(game.Until(() => !game.Shows("WizardBattlesScreen")), game.Screen);
				OpenMenu(game, "Settings");
				// Sounds are turned back on first, so the music toggle that follows plays its
				// state_change sound; then the common music returns at full volume.
				game.Tap("SettingsPanel(Clone)/soundsToggle");
				game.Tap("SettingsPanel(Clone)/musicToggle");
				Assert.NotNull(playing("state_change"));
				Assert.True(game.Until(() => playing("music_common") != null && playing("music_common").volume == 1f), game.Screen);
			}
		}

		[Fact]
		public void J35_ServiceErrorsShowTheirMessage()
		{
			using (var game = Enter((a, g) => a.alliance = AllianceType.BLUE))
			{
				OpenMenu(game, "ActiveObjects");
				Assert.True(game.Until(() => game.Shows("arenaCount \"0\"")), game.Screen);
				game.Tap("ActiveObjectsList(Clone)/Close");
				// Each tuple is status, cause and expected message. For example, 400 with
				// NOT_ENOUGH_COINS shows that cause's own text, while 502 and 503 share one
				// message.
				foreach (var fault in new[] { Tuple.Create(404, (string) null, "The server is not available (404)"), Tuple.Create(502, (string) null, "The server is under maintenance"),
					Tuple.Create(503, (string) null, "The server is under maintenance"), Tuple.Create(500, (string) null, "The server is busy, please try again later"),
					Tuple.Create(400, "NOT_ENOUGH_COINS", "Not enough coins.") })
				{
					Fault(game, fault.Item1, fault.Item2);
					game.Tap("MainMenuDialog(Clone)/ActiveObjects");
					Assert.True(game.Until(() => game.Shows("Label \"" + fault.Item3 + "\"")), game.Screen);
					game.Tap("ActiveObjectsList(Clone)/Close");
					// The notification must be gone before the next fault, so the next wait cannot
					// match the previous message.
					Assert.True(game.Until(() => !Has("FadeNotification(Clone)")), game.Screen);
				}

				var host = Options.portalHost;
				Assert.True(game.Until(Idle), game.Screen);
				// Pointing the portal at port 1 of the local host makes the call fail to connect,
				// which must show the no-connection message; the old host is restored right after.
				Options.portalHost = "http://127.0.0.1:1";
				game.Tap("MainMenuDialog(Clone)/ActiveObjects");
				Assert.True(game.Until(() => game.Shows("Label \"No connection to the server\"")), game.Screen);
				Options.portalHost = host;
				game.Tap("ActiveObjectsList(Clone)/Close");

				Fault(game, 401, null);
				// A 401 is queued and an arena held at the same time. The list must still load
				// with that arena and the fault must be used up, so the call went through after
				// it.
				lock (game.server.game) Hold(game.server.game, game.Me, BuildingType.ARENA);
				game.Tap("MainMenuDialog(Clone)/ActiveObjects");
				Assert.True(game.Until(() => game.Shows("arenaCount \"1\"")), game.Screen);
				Assert.Empty(game.server.game.faults);
			}
		}

		[Fact]
		public void J35_LostSessionBanAndProtocolMismatchLeadToTheLoginScreen()
		{
			foreach (var cause in new[] { "SESSION_GONE", "USER_BANNED", "PROTOCOL_MISMATCH" })
			{
				using (var game = Enter())
				{
					OpenMenu(game, "ActiveObjects");
					game.Tap("ActiveObjectsList(Clone)/Close");
					if (cause == "USER_BANNED")
					{
						// The ban is set on the account itself, once no call is running, instead
						// of through a queued fault.
						Assert.True(game.Until(Idle), game.Screen);
						lock (game.server.game) game.Me.banned = true;
					}
					else Fault(game, cause == "SESSION_GONE" ? 400 : 409, cause);
					game.Tap("MainMenuDialog(Clone)/ActiveObjects");
					var message = cause == "SESSION_GONE" ? "Your session has ended, please sign in again" : cause == "USER_BANNED" ? "Your account is blocked"
						: "Please update the game to the latest version";
					Assert.True(game.Until(() => game.Shows("Label \"" + message + "\"")), cause + "\n" + game.Screen);
					// The session and ban messages need Ok tapped before the login screen appears;
					// the version message leads there without a tap.
					if (cause != "PROTOCOL_MISMATCH") game.Tap("ToastDialog(Clone)/Box/Ok");
					Assert.True(game.Until(() => game.Shows("LoginScreen") && !game.Shows("WorldScreen")), cause + "\n" + game.Screen);
				}
			}
		}

		[Fact]
		public void J35_ServerErrorsAreRetriedWhereTheCallAsksForIt()
		{
			using (var game = new Game())
			{
				lock (game.server.game)
				{
					// Both faults are queued before the first screen loads, so they meet the
					// startup calls. Reaching Create with an empty queue shows that both the 500
					// and the TRY_AGAIN_LATER answer were retried.
					game.server.game.faults.Enqueue(new ServiceError(500, null));
					game.server.game.faults.Enqueue(new ServiceError(400, "TRY_AGAIN_LATER"));
				}
				Assert.True(game.Until(() => game.Shows("Create")), game.Screen);
				Assert.Empty(game.server.game.faults);
			}
		}
	}
}
