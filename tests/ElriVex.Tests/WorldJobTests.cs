/*
 * Runs end-to-end journeys in the world: a new account signs up with a GPS fix at Lat, Lon, and
 * the tests then move the device's fix, tap map objects and panels, and check both the Screen dump
 * and the test server's record of the account, read through Account. Helpers wait out the startup
 * notices, pin the server clock so wild creatures stay, walk to a point with time for the avatar
 * to arrive, and read GameController's private request times by reflection. Some writes to the
 * server's account are made under a lock on game.server.game.
 */
using System.Linq;
using System.Reflection;
using ElriVex.Controller;
using ElriVex.Data;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using GoShared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>J6-J11, J13, J14: the location loop, the map, the HUD, stops, chests, dungeons, hatched eggs and roosts.</summary>
	public class WorldJobTests
	{
		/// <summary>
		/// The fix the world starts at, as J6's first check of account.position shows.
		/// </summary>
		private const double Lat = 52.52, Lon = 13.405;

		/// <summary>Signs a new account up and waits, with a GPS fix, for the world to load and its startup notices.</summary>
		private static void EnterWorld(Game game, string nickname = "walker")
		{
			Assert.True(game.Until(() => game.Shows("Create")), game.Screen);
			game.Type("Nickname/Input", nickname);
			game.Tap("Create");
			Assert.True(game.Until(() => game.Shows("LicenceDialog")), game.Screen);
			game.Tap("LicenceDialog(Clone)/Buttons/Accept");
			// Waits until the world is loaded and the loading screen has gone.
			Assert.True(game.Until(() => WorldContext.i != null && WorldContext.i.IsLoaded() && !game.Shows("LoadingScreen")), game.Screen);
			// Ten rounds, half a second apart, tap the first button of any toast or news dialog,
			// because the notices arrive one after another; this takes 5 seconds in all.
			for (int i = 0; i < 10; i++)
			{
				foreach (var notice in new[] { "ToastDialog(Clone)", "NewsDialog(Clone)" })
				{
					var dialog = Host.Find(notice);
					if (dialog != null) Host.Tap(PathOf(dialog.GetComponentInChildren<Button>().gameObject));
				}
				game.Wait(0.5f);
			}
			// After the notices, nothing may block a sudden dialog, or later tests would find
			// their dialogs stuck behind one.
			Assert.True(GameContext.i.CanShowSuddenDialog(), game.Screen);
		}

		/// <summary>Stops the server clock in the middle of the current wild period, so that the wild creatures stay.</summary>
		private static void StopClock(Game game)
		{
			// For example, with a period of 100 and now at 1234, the clock is pinned at 1234 - 34
			// + 50 = 1250, the middle of the period 1200 to 1299, and returns that on every call.
			long now = game.server.game.Now, period = GameServer.Map.WildPeriod;
			game.server.game.Clock = () => now - now % period + period / 2;
		}

		private static string PathOf(GameObject go)
		{
			// Builds a path such as "Root/Child/Leaf" by recursing up the parents, in the form Tap
			// takes.
			return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
		}

		private static GameServer.Account Account(Game game)
		{
			// Single fails if the server holds more than one account, so these tests sign up only
			// once per Game.
			return game.server.game.accounts.Values.Single();
		}

		private static T Nearest<T>(BuildingType type) where T : BuildingData
		{
			var here = GameContext.i.locationManager.currentLocation;
			// Includes inactive objects, keeps the given type and orders by ground distance from
			// the current location; First throws if none match.
			return WorldContext.i.buildingController.GetComponentsInChildren<T>(true).Where(b => b.building.type == type)
				.OrderBy(b => b.building.coords.toGroundLevel().DistanceToInMeters(here)).First();
		}

		/// <summary>A fix at the point, then time for the avatar to walk there (at most 10 s between fixes).</summary>
		private static void WalkTo(Game game, double latitude, double longitude)
		{
			Device.SetFix(latitude, longitude);
			// One second longer than the largest gap between fixes, so the avatar has arrived and
			// a map update has gone out.
			game.Wait(11);
		}

		private static void WalkTo(Game game, BuildingData building)
		{
			WalkTo(game, building.building.coords.latitude, building.building.coords.longitude);
		}

		internal static float LastRequestTime(string field = "_lastRequestTime")
		{
			// The field name is a parameter so that "_lastResponseTime" can be read the same way;
			// renaming either field breaks this lookup.
			return (float) typeof(GameController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WorldContext.i.GetComponent<GameController>());
		}

		[Fact]
		public void J6_WalkingSendsMapUpdatesAndTheirLogs()
		{
			using (var game = new Game())
			{
				EnterWorld(game);
				var account = Account(game);
				Assert.Equal(Lat, account.position.latitude, 6);
				for (int step = 1; step <= 3; step++)
				{
					// Each step moves 0.0005 degrees north, about 55 m, so three steps make about
					// 167 m, which the walked > 150 check allows for.
					WalkTo(game, Lat + 0.0005 * step, Lon);
					Assert.Equal(Lat + 0.0005 * step, account.position.latitude, 6);
				}
				Assert.True(account.walked > 150, "walked " + account.walked);
				Assert.True(account.logRecords > 30, "log records " + account.logRecords);
				Assert.InRange(Util.Log.sendLogQueue.Count, 0, 25);
				Assert.Contains("WorldObjects", game.Screen);
			}
		}

		[Fact]
		public void J6_GpsStatesShowTheirBannersAndHideTheMapObjects()
		{
			using (var game = new Game())
			{
				EnterWorld(game);
				var location = GameContext.i.locationManager;
				// Waits up to 5 for the state, then checks the banner text and that worldObjects
				// is active exactly when no banner is shown.
				System.Action<LocationManager.GpsState, string> expect = (state, banner) =>
				{
					Assert.True(game.Until(() => location.GetGpsState() == state, 5), location.GetGpsState() + "\n" + game.Screen);
					if (banner == null) Assert.DoesNotContain("GpsBanner", game.Screen);
					else Assert.Contains("GpsBanner\n    Text \"" + banner + "\"", game.Screen);
					Assert.Equal(banner == null, WorldContext.i.worldObjects.activeSelf);
				};
				Device.locationPermission = Device.Permission.Denied;
				expect(LocationManager.GpsState.GPS_DENIED, "Allow location access to play");
				Device.locationPermission = Device.Permission.Granted;
				expect(LocationManager.GpsState.OK, null);
				Device.gpsEnabled = false;
				expect(LocationManager.GpsState.GPS_DISABLED, "Turn on location services to play");
				Device.gpsEnabled = true;
				expect(LocationManager.GpsState.OK, null);

				// A lost fix is silent at first and shows its banner only after 30 more.
				Device.LoseFix();
				expect(LocationManager.GpsState.GPS_NO_SIGNAL_SILENT, null);
				game.Wait(30);
				expect(LocationManager.GpsState.GPS_NO_SIGNAL, "Searching for GPS signal...");
				Device.SetFix(Lat, Lon);
				expect(LocationManager.GpsState.OK, null);

				// The fix with the extra fourth argument is reported as a fake position.
				Device.SetFix(Lat, Lon, 5, 1);
				expect(LocationManager.GpsState.GPS_FAKE_POSITION, "Fake location detected");
				// A good fix does not clear it at once: the state is still fake 10 later and OK
				// only after 21 more, 31 in all.
				Device.SetFix(Lat, Lon);
				game.Wait(10);
				Assert.Equal(LocationManager.GpsState.GPS_FAKE_POSITION, location.GetGpsState());
				game.Wait(21);
				expect(LocationManager.GpsState.OK, null);

				// With 200 as the third argument the state is low accuracy, silent at first and
				// with a banner after 30; with 5 it is OK again.
				Device.SetFix(Lat, Lon, 200);
				expect(LocationManager.GpsState.GPS_LOW_ACCURACY_SILENT, null);
				game.Wait(30);
				expect(LocationManager.GpsState.GPS_LOW_ACCURACY, "GPS signal is weak");
				Device.SetFix(Lat, Lon, 5);
				expect(LocationManager.GpsState.OK, null);

				Device.locationPermission = Device.Permission.PermanentlyDenied;
				// The finally block restores the permission even if the assertion fails, since
				// Device's setting outlives this Game.
				try
				{
					expect(LocationManager.GpsState.GPS_DENIED, "Allow location access to play");
				}
				finally
				{
					Device.locationPermission = Device.Permission.Granted;
				}
			}
		}

		[Fact]
		public void J6_MovingTooFastShowsTheWarning()
		{
			using (var game = new Game())
			{
				EnterWorld(game);
				// No warning comes before its delay has passed since the world started.
				Assert.True(game.Until(() => Time.realtimeSinceStartup - WorldContext.i.lastTimeSpeedWarningShown > UserProfile.config.delayForCheckMaxSpeedToPlay, 120), game.Screen);
				// At most eight fixes, each about 55 m further north with up to 2 between them,
				// until the warning shows.
				for (int i = 1; i <= 8 && !game.Shows("TooFast"); i++)
				{
					Device.SetFix(Lat + 0.0005 * i, Lon);
					game.Until(() => game.Shows("TooFast"), 2);
				}
				Assert.Contains("TooFast\n      Text \"You are moving too fast\"", game.Screen);
				game.Tap("TooFast/Ok");
				Assert.DoesNotContain("TooFast", game.Screen);
			}
		}

		/// <summary>GameController's guards: a cooldown after each answer, a minimal move, a worse fix soon after an answer, and a far jump that sets a new origin.</summary>
		[Fact]
		public void MapUpdatesFollowTheGuardsOfTheLocationLoop()
		{
			using (var game = new Game())
			{
				EnterWorld(game);
				var account = Account(game);
				// Waits up to 11 for the next request, then starts the checks half a second after
				// its answer.
				float last = LastRequestTime();
				Assert.True(game.Until(() => LastRequestTime() != last, 11));
				last = LastRequestTime();
				game.Wait(0.5f);

				// A 0.001 degree move, about 110 m, sends nothing during the cooldown.
				Device.SetFix(Lat + 0.001, Lon);
				game.Wait(1);
				Assert.Equal(last, LastRequestTime());

				game.Wait(1.5f);
				// Once the cooldown has passed, 0.00004 degrees, about 4 m, is still too small a
				// move.
				Device.SetFix(Lat + 0.00004, Lon);
				game.Wait(1);
				Assert.Equal(last, LastRequestTime());

				// A fix with 30 as its third argument, arriving this soon after the answer, is
				// also held back.
				Device.SetFix(Lat + 0.001, Lon, 30);
				game.Wait(0.5f);
				Assert.Equal(last, LastRequestTime());

				game.Wait(1.5f);
				// The same kind of fix 1.5 later goes out, and the server's position follows it.
				Device.SetFix(Lat + 0.0011, Lon, 30);
				Assert.True(game.Until(() => LastRequestTime() != last, 1));
				Assert.True(game.Until(() => account.position.latitude > Lat + 0.00105, 1));

				int origins = 0;
				GameContext.i.locationManager.onOriginSet.AddListener(c => origins++);
				game.Wait(3);
				// A jump of 0.3 degrees, about 33 km, sets exactly one new origin, and both the
				// server's position and the buildings follow.
				Device.SetFix(Lat + 0.3, Lon);
				Assert.True(game.Until(() => origins == 1, 2));
				Assert.True(game.Until(() => account.position.latitude > Lat + 0.29, 4));
				Assert.True(game.Until(() => WorldContext.i.buildingController.GetComponentsInChildren<BuildingData>().Any(b => b.building.coords.latitude > Lat + 0.29), 3));
			}
		}

		[Fact]
		public void J7_TheMapShowsBuildingsCreaturesChestsAndTheWalkingAvatar()
		{
			using (var game = new Game())
			{
				// Pinned before entering the world, so the creature wrappers are already on the
				// map when the dump is checked.
				StopClock(game);
				EnterWorld(game);
				var screen = game.Screen;
				foreach (var part in new[] { "STOP:", "ROOST:", "ARENA:", "PORTAL:", "_wrapper", "chest:c", "Avatar\n    Character\n      mageMale(Clone)" })
				{
					Assert.Contains(part, screen);
				}
				var here = GameContext.i.locationManager.currentLocation;
				foreach (var building in WorldContext.i.buildingController.GetComponentsInChildren<BuildingData>())
				{
					// Roosts are exempt from the vision radius; every other building must lie
					// within it.
					Assert.True(building.building.type == BuildingType.ROOST || building.building.coords.toGroundLevel().DistanceToInMeters(here) <= UserProfile.config.buildingsVisionRadius);
					// Each building's local x must match its projected coordinate to one decimal
					// place.
					Assert.Equal(building.building.coords.toGroundLevel().convertCoordinateToVector(0).x, building.transform.localPosition.x, 1);
				}
				// An armageddon's hit effect sits among the buildings without a BuildingData; updates and look-ups pass it by.
				var buildings = WorldContext.i.buildingController;
				var arena = buildings.GetComponentsInChildren<BuildingData>().First(b => b.building.type == BuildingType.ARENA);
				new Command.FSpellEffectsUpdate { hitArenas = new[] { arena.building.id }.ToList() }.Handle();
				Assert.Contains("p_altarArmageddonHit(Clone)", game.Screen);
				// The building updates again after the effect has been placed, and the look-ups
				// below must still pass the effect by.
				arena.building.Handle();
				Assert.Same(arena, buildings.GetNearestBuilding(arena.building.coords));
				Assert.Null(buildings.GetBuildingObject("gone"));

				var daily = Account(game).daily;
				// A three-stop chain quest on the server account, so the walk below draws its
				// connect lines.
				daily.type = QuestType.CHAIN_OF_STOP;
				daily.progress = 0;
				daily.count = 3;
				var start = WorldContext.i.avatar.transform.position;
				Device.SetFix(Lat + 0.0005, Lon);
				game.Wait(3);
				var halfway = WorldContext.i.avatar.transform.position;
				game.Wait(9);
				var end = new Coordinates(Lat + 0.0005, Lon).convertCoordinateToVector(0);
				// Three seconds into the walk, the avatar must be more than a unit past its start
				// and more than a unit short of the end; it glides rather than jumps.
				Assert.True(halfway.z > start.z + 1 && halfway.z < end.z - 1, start + " " + halfway + " " + end);
				var avatar = WorldContext.i.avatar.transform.position;
				Assert.InRange(avatar.z, end.z - 5, end.z + 60);
				// The camera follows 150 behind the avatar along z, compared after rounding to
				// whole units.
				Assert.Equal(avatar.z - 150, Camera.main.transform.position.z, 0);
				Assert.Contains("Quest\n        connect-line\n        connect-line\n        highlight-", game.Screen);

				// A swipe that starts and ends at the same point acts as a tap and shows the tap
				// ring.
				Host.Swipe(new Vector2(540, 900), new Vector2(540, 900), 2);
				Assert.True(game.Until(() => game.Shows("TapRing(Clone)"), 1), game.Screen);

				// Completing the quest on the server under its lock makes the lines disappear
				// within 12.
				lock (game.server.game) daily.progress = daily.count;
				Assert.True(game.Until(() => !game.Shows("connect-line"), 12), game.Screen);
			}
		}

		[Fact]
		public void J8_TheHudShowsLevelRadarBuffsLevelUpAndScouting()
		{
			using (var game = new Game())
			{
				StopClock(game);
				EnterWorld(game);
				Assert.Contains("AvaSmallPanel(Clone)", game.Screen);
				Assert.Contains("Level \"1\"", game.Screen);

				game.Tap("RadarPanel(Clone)/Open");
				Assert.True(game.Until(() => game.Shows("Details\n          Content\n            Grid\n              Template(Clone)")), game.Screen);
				game.Tap("Grid/Template(Clone)");
				Assert.Contains("creature_pointer", game.Screen);
				Assert.True(game.Until(() => UnityEngine.EventSystems.EventSystem.current.enabled && !game.Shows("Details"), 5), game.Screen);

				var account = Account(game);
				// The server is given one incense before it is used, and handling the update shows
				// the buff.
				account.bag[ItemType.INCENSE] = 1;
				Service.Services.Item.UseIncense().OnSuccess(update => update.Handle());
				Assert.True(game.Until(() => game.Shows("Buffs\n      Buff(Clone)\n        Icon <INCENSE>"), 3), game.Screen);
				game.Tap("Buffs/Buff(Clone)");
				Assert.Contains("Tooltip\n          Text \"" + Component.Localization.LocalizationManager.GetLocalizedValue("key.item.INCENSE.description", ""), game.Screen);

				// Four levels up from 1 gives level 5, and the league badge follows after the
				// level-up panel.
				Service.Services.devMode.LevelUp(4).OnSuccess(update => update.OnServerUpdate());
				Assert.True(game.Until(() => game.Shows("LevelUpPanel(Clone)"), 5), game.Screen);
				Assert.Contains("Level \"5\"", game.Screen);
				Assert.DoesNotContain("AvaSmallPanel", game.Screen);
				game.Tap("LevelUpPanel(Clone)");
				Assert.Contains("LayerUpPanel(Clone)\n        Badge <bronzeImg>\n        Description \"Level 5: you reached the bronze league (levels 5 to 9).\"", game.Screen);
				game.Tap("LayerUpPanel(Clone)/Ok");
				Assert.Contains("AvaSmallPanel(Clone)", game.Screen);
				Assert.Contains("Level \"5\"", game.Screen);

				int charges = account.scoutCharges;
				// A swipe that stays in place, with 40 as its third argument, asks to scout;
				// accepting costs one charge.
				Host.Swipe(new Vector2(540, 700), new Vector2(540, 700), 40);
				Assert.True(game.Until(() => game.Shows("Scout this place?"), 3), game.Screen);
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => game.Shows("RadarRing(Clone)"), 3), game.Screen);
				Assert.Equal(charges - 1, account.scoutCharges);
			}
		}

		[Fact]
		public void J8_BuddyCandyShowsTheNoticeAndTheBatterySaverLocks()
		{
			using (var game = new Game())
			{
				EnterWorld(game);
				var account = Account(game);
				Service.Services.player.SelectBuddy(account.creatures[0].id).OnSuccess(update => update.Handle());
				Assert.True(game.Until(() => game.Shows("Buddy\n          Progress"), 3), game.Screen);
				// Setting buddyWalked to 1990 before one step of about 55 m is what brings the
				// candy notice.
				account.buddyWalked = 1990;
				Device.SetFix(Lat + 0.0005, Lon);
				Assert.True(game.Until(() => game.Shows("CandieNotification(Clone)"), 5), game.Screen);
				Assert.Contains("FOUND CANDY", game.Screen);
				Assert.Contains("Qty \"+1\"", game.Screen);

				EnergySaver.i.ToggleEnabled(true);
				// With the saver on, the first gyro reading locks the screen and drops
				// targetFrameRate to 5; the opposite reading unlocks it and restores -1.
				Host.SetGyro(Quaternion.identity, new Vector3(0, 1, 0));
				Assert.True(game.Until(() => game.Shows("LockScreen"), 2), game.Screen);
				game.Wait(1.5f);
				Assert.Equal(5, Application.targetFrameRate);
				Host.SetGyro(Quaternion.identity, new Vector3(0, -1, 0));
				Assert.True(game.Until(() => !game.Shows("LockScreen"), 2), game.Screen);
				Assert.Equal(-1, Application.targetFrameRate);
			}
		}

		[Fact]
		public void J9_AStopGivesLootThenCoolsDownAndTakesALureAndAPersonalization()
		{
			using (var game = new Game())
			{
				EnterWorld(game);
				var stop = Nearest<PitstopData>(BuildingType.STOP);
				WalkTo(game, stop);
				game.Tap(stop.name);
				Assert.True(game.Until(() => game.Shows("ActivePointPanel(Clone)")), game.Screen);
				Assert.DoesNotContain("Error", game.Screen);
				Assert.Contains("Latitude \"" + stop.building.coords.latitude.ToString("###.000"), game.Screen);

				var account = Account(game);
				int balls = account.Count(ItemType.MAGIC_BALL_SIMPLE), exp = account.exp;
				// Coins are set to 40 under the server's lock, too few for the personalization
				// below.
				lock (game.server.game) account.coins = 40;
				game.Tap("ActivePointPanel(Clone)/Crystal");
				// The first tap gives 50 exp and starts the cooldown; the second tap gives nothing
				// more.
				Assert.True(game.Until(() => account.cooldowns.ContainsKey(stop.building.id) && stop.building.pitstop.cooldown, 3));
				Assert.Equal(exp + 50, account.exp);
				game.Tap("ActivePointPanel(Clone)/Crystal");
				game.Wait(1);
				Assert.Equal(exp + 50, account.exp);
				Assert.Equal(true, stop.GetComponentInChildren<Component.StopAnimController>().animator.parameters["Cooldown"]);

				game.Tap("ActivePointPanel(Clone)/Personalize");
				Assert.Contains("Balance \"40\"", game.Screen);
				game.Tap("Personalization/Eggs");
				Assert.Contains("Title \"Egg Stop\"", game.Screen);
				game.Tap("Personalization/Description/Buy");
				// Too few coins: the run's first coin offer shows the packs at their prices.
				Assert.True(game.Until(() => game.Shows("Price \"$0.99\"") && game.Shows("Price \"$4.99\"")), game.Screen);
				game.Tap("Personalization/Donate/Close");
				// Once the client sees 100 coins, the purchase goes through and leaves 50.
				lock (game.server.game) account.coins = 100;
				Assert.True(game.Until(() => UserProfile.avaUpdate.coins == 100), game.Screen);
				game.Tap("Personalization/Description/Buy");
				Assert.True(game.Until(() => game.Shows("Personalized\n          Image <EGGS")), game.Screen);
				Assert.Equal(50, account.coins);
				game.Tap("ActivePointPanel(Clone)/Personalize");
				game.Tap("Personalization/Eggs/Cancel");
				// Cancelling asks for confirmation before the personalization is removed.
				Assert.True(game.Until(() => game.Shows("Remove the personalization of this stop?")), game.Screen);
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => !game.Shows("Personalized")), game.Screen);

				// One lure in the bag; using it marks the stop as lured by this player and
				// disables the button.
				account.bag[ItemType.LURE] = 1;
				game.Tap("ActivePointPanel(Clone)/InsertLure");
				Assert.True(game.Until(() => game.Shows("ItemsPanel(Clone)") && Host.Find("ItemsPanel(Clone)").GetComponentInChildren<BagItemSlot>() != null), game.Screen);
				game.Tap(PathOf(Host.Find("ItemsPanel(Clone)").GetComponentInChildren<BagItemSlot>().gameObject));
				Assert.True(game.Until(() => game.Shows("Lure\n          By \"walker\"")), game.Screen);
				Assert.Contains("InsertLure (disabled)", game.Screen);

				game.Tap("ActivePointPanel(Clone)/Close");
				// Closing the panel shows the loot, including the +50 exp.
				Assert.True(game.Until(() => game.Shows("LootItem(Clone)"), 1), game.Screen);
				Assert.Contains("Qty \"+50\"", game.Screen);
				// The loot shows up either as more simple balls or as more than four kinds of item
				// in the bag.
				Assert.True(account.Count(ItemType.MAGIC_BALL_SIMPLE) > balls || account.bag.Count > 4);
				Assert.Contains("Effect(Clone)", game.Screen);
			}
		}

		[Fact]
		public void AStopOrARoostOutOfReachSaysItIsTooFar()
		{
			using (var game = new Game())
			{
				EnterWorld(game);
				var here = GameContext.i.locationManager.currentLocation;
				// A stop more than 60 m away: the panel opens with the too-far error, and the
				// crystal gives no exp.
				var stop = WorldContext.i.buildingController.GetComponentsInChildren<PitstopData>().First(b => b.building.type == BuildingType.STOP
					&& b.building.coords.toGroundLevel().DistanceToInMeters(here) > 60);
				game.Tap(stop.name);
				Assert.True(game.Until(() => game.Shows("Error\n          Text \"This place is too far away\"")), game.Screen);
				int exp = Account(game).exp;
				game.Tap("ActivePointPanel(Clone)/Crystal");
				game.Wait(1);
				Assert.Equal(exp, Account(game).exp);
				game.Tap("ActivePointPanel(Clone)/Close");
				game.Wait(1);

				// A roost that far away shows the same error and offers no egg slots.
				var roost = WorldContext.i.buildingController.GetComponentsInChildren<RoostData>().First(b => b.building.coords.toGroundLevel().DistanceToInMeters(here) > 60);
				game.Tap(roost.name);
				Assert.True(game.Until(() => game.Shows("RoostPanel(Clone)")), game.Screen);
				Assert.Contains("Error\n          Text \"This place is too far away\"", game.Screen);
				Assert.DoesNotContain("EggItem", game.Screen);

				var portal = Nearest<PitstopData>(BuildingType.PORTAL);
				game.Tap("RoostPanel(Clone)/Close");
				game.Tap(portal.name);
				// The nearest portal is still out of reach, since the player has not walked to it.
				Assert.True(game.Until(() => game.Shows("The portal is too far away"), 1), game.Screen);
			}
		}

		[Fact]
		public void J10_AChestOpensAndShowsItsLoot()
		{
			using (var game = new Game())
			{
				EnterWorld(game);
				var chest = WorldContext.i.chestController.GetComponentsInChildren<ChestData>().First();
				WalkTo(game, chest.chest.coords.latitude, chest.chest.coords.longitude);
				var account = Account(game);
				int coins = account.coins;
				game.Tap(chest.name);
				Assert.True(game.Until(() => game.Shows("ChestPanel(Clone)\n        Open")), game.Screen);
				// The chest is recorded in account.done as soon as its panel shows, before Open is
				// tapped.
				Assert.Contains(chest.chest.id, account.done);
				game.Tap("ChestPanel(Clone)/Open");
				Assert.Equal(true, chest.GetComponent<Animator>().parameters["Open"]);
				// Waits until nothing is pending on the server and a response has come in after
				// the last request.
				Assert.True(game.Until(() => account.pending.Count == 0, 11));
				Assert.True(game.Until(() => LastRequestTime("_lastResponseTime") >= LastRequestTime(), 2));
				game.Tap("ChestPanel(Clone)/Close");
				Assert.True(game.Until(() => game.Shows("Icon <coin_78x78>"), 1), game.Screen);
				Assert.True(account.coins > coins);
				Assert.False(chest.gameObject.activeSelf);
			}
		}

		[Fact]
		public void J11_APortalLeadsIntoItsDungeonAndTheButtonLeavesIt()
		{
			using (var game = new Game())
			{
				EnterWorld(game);
				var portal = Nearest<PitstopData>(BuildingType.PORTAL);
				WalkTo(game, portal);
				game.Tap(portal.name);
				Assert.True(game.Until(() => game.Shows("Enter the dungeon?")), game.Screen);
				game.Tap("ModalDialog(Clone)/Yes");
				Assert.True(game.Until(() => game.Shows("LeaveDungeon")), game.Screen);
				Assert.True(game.Until(() => game.Shows("Dungeon\n        Dungeon")), game.Screen);
				// The dungeon's id is "D" followed by the portal's id, and its stops are named
				// with it.
				Assert.Contains("DUNGEON_STOP:D" + portal.building.id, game.Screen);
				Assert.DoesNotContain("chest:", game.Screen);
				Assert.Equal("D" + portal.building.id, UserProfile.avaUpdate.dungeonId);
				game.Wait(1);
				Assert.Equal(Component.GameObjectEx.UintToColor(0x36AD25FF), WorldContext.i.AvaSmallPanel.leaveDungeonPanel.backImg.color);

				game.Tap("AvaSmallPanel(Clone)/LeaveDungeon");
				Assert.True(game.Until(() => game.Shows("Leave the dungeon?")), game.Screen);
				game.Tap("ModalDialog(Clone)/Yes");
				// Leaving clears the dungeon id on both sides and brings the portal back onto the
				// map.
				Assert.True(game.Until(() => UserProfile.avaUpdate.dungeonId == null && game.Shows("PORTAL:" + portal.building.id)), game.Screen);
				Assert.DoesNotContain("LeaveDungeon", game.Screen);
				Assert.DoesNotContain("DUNGEON_STOP", game.Screen);
				Assert.Null(Account(game).dungeonId);
			}
		}

		[Fact]
		public void J13_AHatchedEggOpensToItsCreature()
		{
			using (var game = new Game())
			{
				EnterWorld(game);
				var account = Account(game);
				// A 0 km egg, so the next update after the short step hatches it.
				var egg = account.eggs.Find(e => e.eggType == ItemType.EGG_KM_0);
				Service.Services.userCreature.StartHatchingEgg(egg.id, account.incubators[0].incubatorId);
				// The main menu is open while the hatch arrives, and the egg panel is awaited only
				// after the menu is closed.
				game.Tap("MainMenuButton");
				Device.SetFix(Lat + 0.0002, Lon);
				Assert.True(game.Until(() => game.Read(a => a.hatched.Count) == 1, 12), game.Screen);
				game.Wait(1);
				game.Tap("MainMenuDialog(Clone)/Close");
				Assert.True(game.Until(() => game.Shows("EggOpeningPanel(Clone)\n        EggGolden"), 15), game.Screen);
				int creatures = account.creatures.Count;
				game.Tap("EggOpeningPanel(Clone)");
				Assert.True(game.Until(() => game.Shows("RegisterCreatureScreen") || game.Shows("CreatureDetailsScreen"), 15), game.Screen);
				Assert.Equal(creatures + 1, account.creatures.Count);
				// Opening the egg adds exactly one creature and removes the egg from the account.
				Assert.DoesNotContain(egg, account.eggs);
			}
		}

		[Fact]
		public void J14_ARoostTakesAnEggIntoASlot()
		{
			using (var game = new Game())
			{
				EnterWorld(game);
				var roost = Nearest<RoostData>(BuildingType.ROOST);
				WalkTo(game, roost);
				game.Tap(roost.name);
				Assert.True(game.Until(() => game.Shows("RoostPanel(Clone)\n        Slots\n          EggItem(Clone)")), game.Screen);
				Assert.DoesNotContain("Error", game.Screen);
				game.Wait(1);
				game.Tap("RoostPanel(Clone)/Slots/EggItem(Clone)");
				Assert.True(game.Until(() => game.Shows("MyEggs\n            List\n              EggItem(Clone)")), game.Screen);
				Assert.Contains("Egg5km <EGG_KM_5>", game.Screen);
				game.Tap("MyEggs/List/EggItem(Clone)");
				// Putting an egg in shows its progress from zero, and the egg list closes.
				Assert.True(game.Until(() => game.Shows("Value \"0h 0m / 1h\"")), game.Screen);
				Assert.DoesNotContain("MyEggs", game.Screen);
				var incubator = Account(game).incubators.Single(i => i.roostBuildingId == roost.building.id);
				// The first egg goes into slot 0; the second slot then finds no eggs left for the
				// roost.
				Assert.Equal(0, incubator.slotIndex);
				game.Tap("Slots/EggItem(Clone)[1]");
				Assert.True(game.Until(() => game.Shows("You have no eggs for the roost")), game.Screen);
			}
		}
	}
}
