// Stand-in for the game's server: the player's profile, shop, held arenas, journal, quests, and the test cheats.
using System;
using System.Collections.Generic;
using System.Linq;
using ElriVex.Command;
using Gen;

namespace GameServer
{
	internal class PlayerService : Handlers
	{
		private const int UpgradePrice = 200;
		private const int Upgrades = 5;
		private const long TributeCooldown = 21 * 60 * 60 * 1000L;
		private const int LibraryRequired = 3600;

		public FAvaUpdate GetAvaUpdate()
		{
			return Rules.AvaUpdate(game, Me);
		}

		public FBagUpdate GetBag()
		{
			return Rules.Bag(Me);
		}

		/// <summary>A purchase with a receipt adds the coin pack's coins.</summary>
		public FAvaUpdate BuyCoins(string productId, string receipt, string price, string currency, double localizedPrice)
		{
			ProductLot lot;
			if (string.IsNullOrEmpty(receipt) || !Shop().coins.TryGetValue(productId ?? "", out lot))
			{
				throw new ServiceError("PURCHASE_INVALID");
			}
			Me.coins += lot.qty;
			Rules.Journal(game, Me, EventLogType.HARD_CURRENCY_BOUGHT, null, LogDetailsType.COINS, lot.qty, LogDetailsType.PRICE, price);
			return Rules.AvaUpdate(game, Me);
		}

		public object PurchaseError(string productId, string store, string receipt, string price, string currency, string reason)
		{
			Console.Error.WriteLine(Me.nickname + ": purchase of " + productId + " failed: " + reason);
			return null;
		}

		public object UpdatePushRegistrationId(string deviceId, string providerName, string registrationId)
		{
			return null;
		}

		private FShopConfig Shop()
		{
			Func<ItemType, int[], ProductConfig> product = (type, lots) => new ProductConfig
			{
				itemType = type, productLots = lots.Select((qty, i) => new ProductLot { qty = qty, price = qty * (i == 0 ? 10 : 8) * (type == ItemType.MAGIC_BALL_SIMPLE ? 1 : 3) / 10 }).ToList()
			};
			return new FShopConfig
			{
				coins = new Dictionary<string, ProductLot>
				{
					{ "coins_100", new ProductLot { qty = 100, price = 1 } }, { "coins_550", new ProductLot { qty = 550, price = 5 } }, { "coins_1200", new ProductLot { qty = 1200, price = 10 } }
				},
				saleSets = new List<SaleSetConfig>
				{
					new SaleSetConfig { type = "STARTER", price = 100, items = new Dictionary<ItemType, int> { { ItemType.MAGIC_BALL_SIMPLE, 20 }, { ItemType.POTION_HEAL_1, 5 }, { ItemType.INCENSE, 1 } } },
					new SaleSetConfig { type = "HUNTER", price = 300, items = new Dictionary<ItemType, int> { { ItemType.MAGIC_BALL_GOOD, 20 }, { ItemType.LURE, 2 }, { ItemType.FOOD_CATCH_CHANCE, 5 } } }
				},
				products = new List<ProductConfig>
				{
					product(ItemType.MAGIC_BALL_SIMPLE, new[] { 20, 100 }), product(ItemType.MAGIC_BALL_NORMAL, new[] { 10, 50 }), product(ItemType.MAGIC_BALL_GOOD, new[] { 10, 50 }),
					product(ItemType.POTION_HEAL_1, new[] { 10 }), product(ItemType.POTION_RESURRECTION_1, new[] { 5 }), product(ItemType.LURE, new[] { 1, 5 }),
					product(ItemType.INCENSE, new[] { 1, 5 }), product(ItemType.SUPER_VISION, new[] { 1 }), product(ItemType.SHOVEL, new[] { 1 }),
					product(ItemType.EXPERIENCE_BOOSTER, new[] { 1 }), product(ItemType.INCUBATOR_3, new[] { 1 })
				},
				artifacts = Enum.GetValues(typeof(ArtifactName)).Cast<ArtifactName>().Where(n => n != ArtifactName.NONE && !Me.artifacts.Contains(n)).ToDictionary(n => n, n => 200 + 100 * ((int) n % 5)),
				bagUpgrade = new ProductLot { qty = Upgrades - (Me.bagSize - 350) / 50, price = UpgradePrice },
				creatureStorageUpgrade = new ProductLot { qty = Upgrades - (Me.storageSize - 250) / 50, price = UpgradePrice }
			};
		}

		public FShopConfig GetShopConfig()
		{
			return Shop();
		}

		/// <summary>Only a lot the shop offers, at its price.</summary>
		public FAvaUpdate Buy(ItemType itemType, int qty, int price)
		{
			var product = Shop().products.Find(p => p.itemType == itemType);
			if (product == null || !product.productLots.Any(l => l.qty == qty && l.price == price))
			{
				throw new ServiceError("PRICE_CHANGED");
			}
			Me.Pay(price);
			Rules.Give(Me, itemType, qty, Rules.Loot());
			Rules.Journal(game, Me, EventLogType.ITEM_BOUGHT, null, LogDetailsType.ITEM_TYPE, itemType, LogDetailsType.QUANTITY, qty, LogDetailsType.COINS, price);
			return Rules.AvaUpdate(game, Me);
		}

		public FAvaUpdate BuySaleSet(SaleSetConfig saleSet)
		{
			var set = Shop().saleSets.Find(s => s.type == saleSet.type);
			if (set == null)
			{
				throw new ServiceError("PRICE_CHANGED");
			}
			Me.Pay(set.price);
			foreach (var item in set.items)
			{
				Rules.Give(Me, item.Key, item.Value, Rules.Loot());
			}
			return Rules.AvaUpdate(game, Me);
		}

		public FAvaUpdate UpgradeBag()
		{
			if (Shop().bagUpgrade.qty <= 0)
			{
				throw new ServiceError("NO_UPGRADES_LEFT");
			}
			Me.Pay(UpgradePrice);
			Me.bagSize += 50;
			Rules.Journal(game, Me, EventLogType.UPGRADE_BAG_BOUGHT, null, LogDetailsType.COINS, UpgradePrice);
			return Rules.AvaUpdate(game, Me);
		}

		public FAvaUpdate UpgradeCreatureStorage()
		{
			if (Shop().creatureStorageUpgrade.qty <= 0)
			{
				throw new ServiceError("NO_UPGRADES_LEFT");
			}
			Me.Pay(UpgradePrice);
			Me.storageSize += 50;
			Rules.Journal(game, Me, EventLogType.UPGRADE_STORAGE_BOUGHT, null, LogDetailsType.COINS, UpgradePrice);
			return Rules.AvaUpdate(game, Me);
		}

		/// <summary>A bought artifact is worn at once.</summary>
		public FAvaUpdate BuyArtifact(ArtifactName artifact)
		{
			int price;
			if (!Shop().artifacts.TryGetValue(artifact, out price))
			{
				throw new ServiceError("ARTIFACT_NOT_FOR_SALE");
			}
			Me.Pay(price);
			Me.artifacts.Add(artifact);
			Me.worn.Add(artifact);
			Rules.Journal(game, Me, EventLogType.ARTIFACT_BOUGHT, null, LogDetailsType.ARTIFACT, artifact, LogDetailsType.COINS, price);
			return Rules.AvaUpdate(game, Me);
		}

		/// <summary>Removing an artifact sells it for its dust price.</summary>
		public FArtifactsUpdate RemoveArtifact(ArtifactName artifact)
		{
			if (!Me.artifacts.Remove(artifact))
			{
				throw new ServiceError("ARTIFACT_NOT_FOUND");
			}
			Me.worn.Remove(artifact);
			Me.dust += Rules.Config(game).artifactSellPrice[artifact];
			return new FArtifactsUpdate { avaUpdate = Rules.AvaUpdate(game, Me), artifacts = new List<ArtifactName>(Me.artifacts), putOn = new List<ArtifactName>(Me.worn) };
		}

		/// <summary>
		/// The arenas and libraries the player defends. Each arena yields 10 coins and 100 dust per
		/// tribute, collected every 21 hours; libraries earn remaster points, one per second each.
		/// </summary>
		private FActiveObjectsUpdate ActiveObjects(FLoot loot)
		{
			var held = new List<FActiveObject>();
			int libraries = 0;
			foreach (var entry in game.places)
			{
				var defender = entry.Value.defenders.FirstOrDefault(d => d.Key == Me).Value;
				var site = defender == null ? null : Map.Find(game, entry.Key);
				if (site == null)
				{
					continue;
				}
				libraries += site.type == BuildingType.LIBRARY ? 1 : 0;
				held.Add(new FActiveObject
				{
					level = Rules.Config(game).arenaLevelsThreshold.Count(t => t <= entry.Value.prestige), allianceType = entry.Value.owner, combinedName = Rules.CombinedName(site),
					creatureCp = defender.cp, creatureAlias = defender.alias, creatureName = defender.name, arenaId = site.id, coords = site.coords
				});
			}
			int arenas = held.Count - libraries;
			return new FActiveObjectsUpdate
			{
				libraryQuantity = libraries, arenaQuantity = arenas, libraryRequired = LibraryRequired, libraryPoints = LibraryPoints(libraries),
				dust = 100 * arenas, coins = 10 * arenas, timeToNextTributeCollection = Math.Max(0, (Me.tributeAt - Now) / 1000), tributeCooldown = TributeCooldown / 1000,
				objectList = held, loot = loot
			};
		}

		internal int LibraryPoints(int libraries)
		{
			return (int) Math.Min(LibraryRequired, (Now - Me.remasterFrom) / 1000 * libraries);
		}

		public FActiveObjectsUpdate GetActiveObjects(int utcOffsetSeconds)
		{
			return ActiveObjects(Rules.Loot());
		}

		public FActiveObjectsUpdate CollectTribute(int utcOffsetSeconds)
		{
			var before = ActiveObjects(Rules.Loot());
			if (before.timeToNextTributeCollection > 0 || before.arenaQuantity == 0)
			{
				throw new ServiceError("TRIBUTE_NOT_READY");
			}
			var loot = Rules.Loot();
			Rules.Coins(Me, before.coins, loot);
			Rules.Dust(Me, before.dust, loot);
			Me.tributeAt = Now + TributeCooldown;
			var quest = new List<FBaseItemUpdate>();
			Rules.Progress(game, Me, QuestType.COLLECT_ARENA_TRIBUTE, null, quest);
			Me.pending.AddRange(quest);
			return ActiveObjects(loot);
		}

		public FJournalUpdate GetJournalUpdate()
		{
			return new FJournalUpdate { records = Me.journal.Take(50).ToList() };
		}

		public FDailyQuest GetDailyQuest()
		{
			return Rules.DailyView(game, Me);
		}

		internal static FObeliskDetails Obelisk(Game game, Account a, Site site, FWeeklyQuestFragment fragment)
		{
			return new FObeliskDetails
			{
				id = site.id, coords = site.coords, dailyQuest = Rules.DailyView(game, a), weeklyQuest = Rules.Weekly(game, a), fragment = fragment, justOpened = fragment != null
			};
		}

		/// <summary>At an obelisk the daily quest can be swapped for another once an hour.</summary>
		public FObeliskDetails ChangeDailyQuest(FClientRequest clientRequest, FBuildingRequest obelisk)
		{
			var site = MapService.Site(game, obelisk, BuildingType.OBELISK);
			Rules.CheckNear(game, Me, clientRequest.coordsWithAccuracy, site.coords);
			long until;
			if (Me.cooldowns.TryGetValue("daily", out until) && until > Now)
			{
				throw new ServiceError("QUEST_COOLDOWN");
			}
			Me.cooldowns["daily"] = Now + 60 * 60 * 1000;
			var old = Rules.Daily(game, Me);
			do
			{
				Me.daily = null;
				Me.daily = Rules.Daily(game, Me);
				Me.daily.type = (QuestType) (((int) old.type + 1 + game.random.Next(9)) % 10);
			} while (Me.daily.type == QuestType.CAPTURE_WILD_MONSTER_ELEMENT);
			Me.daily.count = Rules.QuestCount(Me.daily.type);
			Me.daily.id += "." + Now;
			return Obelisk(game, Me, site, null);
		}

		public FWeeklyQuest GetWeeklyQuest(FClientRequest clientRequest)
		{
			return Rules.Weekly(game, Me);
		}

		/// <summary>Each obelisk opens one piece of the weekly map a week; the last piece marks the treasure at that obelisk.</summary>
		public FObeliskDetails OpenWeeklyQuestFragment(FClientRequest clientRequest, FBuildingRequest obelisk)
		{
			var site = MapService.Site(game, obelisk, BuildingType.OBELISK);
			Rules.CheckNear(game, Me, clientRequest.coordsWithAccuracy, site.coords);
			var weekly = Rules.Weekly(game, Me);
			if (weekly.allOpen || Me.cooldowns.ContainsKey("weekly" + site.id) && Me.cooldowns["weekly" + site.id] > Now)
			{
				throw new ServiceError("QUEST_COOLDOWN");
			}
			Me.cooldowns["weekly" + site.id] = Me.weeklyUntil;
			return Obelisk(game, Me, site, OpenFragment(site.id));
		}

		internal FWeeklyQuestFragment OpenFragment(string obeliskId)
		{
			int number = Me.fragments.Count;
			Me.fragments[number] = Rules.Fragment;
			if (Me.fragments.Count == Rules.Fragments)
			{
				Me.treasureObelisk = obeliskId;
			}
			return new FWeeklyQuestFragment { fragmentNumber = number, data = Rules.Fragment };
		}

		/// <summary>The recommended alliance comes with the bonus; the choice is final.</summary>
		public FUpdate SelectAlliance(AllianceType type, int bonus)
		{
			if (Me.alliance != null)
			{
				throw new ServiceError("ALLIANCE_ALREADY_CHOSEN");
			}
			var request = MapService.AllianceRequest(game);
			Me.alliance = type;
			Me.allianceSeen = true;
			Me.coins += type == request.recommendedType ? Math.Min(bonus, request.bonus) : 0;
			return Update(Rules.UserInfo(game, Me), Rules.AvaUpdate(game, Me));
		}

		public object MarkAllianceChooseScreenSeen()
		{
			Me.allianceSeen = true;
			return null;
		}

		public FAvaUpdate SelectBuddy(string creatureId)
		{
			Me.buddyId = Me.Creature(creatureId).id;
			Me.buddyWalked = 0;
			return Rules.AvaUpdate(game, Me);
		}

		public FUpdateNicknameResult SaveNickname(string nickname)
		{
			var validation = AuthService.Validate(game, nickname, Me);
			if (validation != null)
			{
				return new FUpdateNicknameResult { validationResult = validation };
			}
			Me.nickname = nickname;
			return new FUpdateNicknameResult { validationResult = new FNicknameValidationResult(), userInfo = Rules.UserInfo(game, Me) };
		}

		public object SaveUserSettings(int avatarAppearanceDetails)
		{
			Me.avatar = avatarAppearanceDetails;
			return null;
		}
	}

	/// <summary>The cheats of the test environment's debug panel.</summary>
	internal class DevModeService : Handlers
	{
		public FUpdate CastSpell(SpellType spell)
		{
			var a = Me;
			var update = Update();
			var position = a.position ?? new GeoCoords();
			switch (spell)
			{
				case SpellType.ACTIVATION_RADIUS:
				case SpellType.STOP_FIELD:
				case SpellType.DOUBLE_DROP:
					var type = spell == SpellType.ACTIVATION_RADIUS ? BuffType.ACTIVATION_RADIUS_IMPROVE : spell == SpellType.STOP_FIELD ? BuffType.PERSONAL_STOP_FIELD : BuffType.DOUBLE_DROP_FROM_STOPS;
					a.buffs.RemoveAll(b => b.type == type);
					a.buffs.Add(new Buff { type = type, from = Now, until = Now + 10 * 60 * 1000 });
					break;
				case SpellType.SCOUT:
					a.scoutCharges += 3;
					break;
				case SpellType.SLUG_PLAYERS:
					a.slugUntil = Now + 60 * 1000;
					break;
				case SpellType.PROTECT_ARENA:
				case SpellType.ARMAGEDDON:
					var arenas = Map.Around(game, position, a.dungeonId).Where(s => s.type == BuildingType.ARENA || s.type == BuildingType.LIBRARY).ToList();
					foreach (var site in arenas)
					{
						if (spell == SpellType.PROTECT_ARENA)
						{
							game.Place(site).protectedUntil = Now + 60 * 60 * 1000;
							game.Changed(site);
						}
					}
					update.items.Add(spell == SpellType.ARMAGEDDON ? new FSpellEffectsUpdate { hitArenas = arenas.Select(s => s.id).ToList() } : (FBaseItemUpdate) MapService.Buildings(game, a, position, null));
					break;
				case SpellType.CREATE_PORTAL:
					var portal = new Site { id = "P" + a.NewId(""), type = BuildingType.PORTAL, coords = Map.Offset(position, 15, 0), seed = Map.Hash(Now), expires = Now + 30 * 60 * 1000 };
					game.placed[portal.id] = portal;
					game.Changed(portal);
					update.items.Add(MapService.Buildings(game, a, position, null));
					break;
			}
			update.items.Insert(0, Rules.AvaUpdate(game, a));
			return update;
		}

		public FAvaUpdate AddDust(int amount)
		{
			Me.dust += amount;
			return Rules.AvaUpdate(game, Me);
		}

		public FAvaUpdate AddCoins(int amount)
		{
			Me.coins += amount;
			return Rules.AvaUpdate(game, Me);
		}

		/// <summary>Candies of every kind the player's creatures eat.</summary>
		public FAvaUpdate AddCandies(int amount)
		{
			foreach (var type in Me.creatures.Select(c => c.candyType).Distinct())
			{
				Rules.Candy(Me, type, amount, false, Rules.Loot());
			}
			return Rules.AvaUpdate(game, Me);
		}

		public FUpdate AddExp(int amount)
		{
			var loot = Rules.Loot();
			Rules.Exp(game, Me, amount, loot);
			return Update(loot, Rules.AvaUpdate(game, Me));
		}

		public FUpdate LevelUp(int levels)
		{
			var loot = Rules.Loot();
			int target = Math.Min(Rules.MaxLevel, Me.level + levels);
			while (Me.level < target)
			{
				Rules.Exp(game, Me, Rules.NextLevelExp(Me.level) - Me.exp, loot);
			}
			return Update(loot, Rules.AvaUpdate(game, Me));
		}

		public FUserCreature AddRandomCreature()
		{
			var creature = Rules.NewCreature(Me, Rules.Spawn(game.random, false), 10);
			Me.storageSize = Math.Max(Me.storageSize, Me.creatures.Count + 1);
			Rules.Register(Me, creature);
			return creature;
		}

		private void Add(IEnumerable<CreatureType> types)
		{
			foreach (var type in types.ToList())
			{
				Me.storageSize = Math.Max(Me.storageSize, Me.creatures.Count + 1);
				Rules.Register(Me, Rules.NewCreature(Me, type, 10));
			}
		}

		public object AddAllCreatures()
		{
			Add(Enum.GetValues(typeof(CreatureType)).Cast<CreatureType>());
			return null;
		}

		public object AddExistingCreatures()
		{
			Add(Me.creatures.Select(c => c.name).Distinct());
			return null;
		}

		public FAvaUpdate AddRandomEgg(ItemType egg)
		{
			Rules.Give(Me, egg, 1, Rules.Loot());
			return Rules.AvaUpdate(game, Me);
		}

		public FAvaUpdate AddLure()
		{
			Rules.Give(Me, ItemType.LURE, 5, Rules.Loot());
			return Rules.AvaUpdate(game, Me);
		}

		public FAvaUpdate AddRecipes()
		{
			Me.recipes.Clear();
			Me.recipes.AddRange(Enum.GetValues(typeof(RecipeType)).Cast<RecipeType>());
			return Rules.AvaUpdate(game, Me);
		}

		public FAvaUpdate AddRunes()
		{
			for (var rune = ItemType.RUNE_1; rune <= ItemType.RUNE_6; rune++)
			{
				Rules.Give(Me, rune, 10, Rules.Loot());
			}
			return Rules.AvaUpdate(game, Me);
		}

		public FAvaUpdate AddFood()
		{
			for (var food = ItemType.FOOD_CATCH_CHANCE; food <= ItemType.FOOD_MORE_CANDIES; food++)
			{
				Rules.Give(Me, food, 5, Rules.Loot());
			}
			return Rules.AvaUpdate(game, Me);
		}

		public FQuestUpdate ChangeDailyQuest()
		{
			Me.daily = null;
			Rules.Daily(game, Me).type = QuestType.CHAIN_OF_STOP;
			Me.daily.count = Rules.QuestCount(QuestType.CHAIN_OF_STOP);
			return Me.position == null ? null : MapService.Route(game, Me, Me.position);
		}

		public FWeeklyQuestFragment OpenMapFragment()
		{
			if (Rules.Weekly(game, Me).allOpen)
			{
				throw new ServiceError("QUEST_COOLDOWN");
			}
			var obelisk = Me.position == null ? null : Map.Around(game, Me.position, null).Where(s => s.type == BuildingType.OBELISK).OrderBy(s => Map.Distance(s.coords, Me.position)).FirstOrDefault();
			var player = new PlayerService { game = game, session = session };
			return player.OpenFragment(obelisk == null ? null : obelisk.id);
		}

		/// <summary>One journal record of every kind.</summary>
		public object AddAllLogEvents()
		{
			var loot = Rules.Loot();
			loot.lootList.Add(new FLootItemItem { item = ItemType.MAGIC_BALL_SIMPLE, qty = 3 });
			loot.lootList.Add(new FLootItemDust { qty = 100 });
			var creature = Me.creatures.FirstOrDefault() ?? Rules.NewCreature(Me, CreatureType.MONSTER_WATER_1, 1);
			object name = creature.name, cp = creature.cp;
			foreach (EventLogType type in Enum.GetValues(typeof(EventLogType)))
			{
				Rules.Journal(game, Me, type, loot, LogDetailsType.CREATURE_NAME, name, LogDetailsType.CREATURE_CP, cp, LogDetailsType.EGG_DISTANCE, 2000,
					LogDetailsType.BUILDING_NAME, 1001, LogDetailsType.LEVEL, Me.level, LogDetailsType.CANDY_TYPE, creature.candyType, LogDetailsType.QUEST_TYPE, QuestType.OPEN_EGGS,
					LogDetailsType.COINS, 50, LogDetailsType.ITEM_TYPE, ItemType.LURE, LogDetailsType.QUANTITY, 1, LogDetailsType.ARTIFACT, ArtifactName.ARTIFACT_DECOY_1,
					LogDetailsType.PRICE, "0.99");
			}
			return null;
		}

		public object SendPushNotification(int delay)
		{
			return null;
		}

		/// <summary>Damages the creature, or every creature when none is named.</summary>
		public object DamageCreature(string creatureId, int damage)
		{
			foreach (var creature in creatureId == null ? Me.creatures : new List<FUserCreature> { Me.Creature(creatureId) })
			{
				creature.hp = Math.Max(0, creature.hp - damage);
			}
			return null;
		}
	}
}
