// Stand-in for the game's server: its plain rules (creature stats, loot, levels, quests) and the views it sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ElriVex.Command;
using Gen;

namespace GameServer
{
	internal static class Rules
	{
		public const float ActivationRadius = 40;
		public const long StopCooldown = 5 * 60 * 1000;
		public const int MaxEggs = 9;
		public const int MaxLevel = 40;
		public const string AltarSalt = "ALTAR_PASSWORD_HASH_SALT_PLACEHOLDER";
		public const string AltarPassword = "1234";

		private static readonly ElementType[] Elements = { ElementType.WATER, ElementType.FIRE, ElementType.EARTH, ElementType.WIND, ElementType.DUNGEON };
		private static readonly ItemType[] Balls = { ItemType.MAGIC_BALL_SIMPLE, ItemType.MAGIC_BALL_NORMAL, ItemType.MAGIC_BALL_GOOD };
		private static readonly ItemType[] Eggs = { ItemType.EGG_KM_0, ItemType.EGG_KM_2, ItemType.EGG_KM_5, ItemType.EGG_KM_10 };

		// ---- creatures: blocks of 25 per element, evolution chains of three (1-2-3, 4-5-6, ..., 25 alone)

		private static int Block(CreatureType type)
		{
			int n = (int) type;
			if (n < 125)
			{
				return n / 25;
			}
			string name = type.ToString();
			return name.Contains("WATER") ? 0 : name.Contains("FIRE") ? 1 : name.Contains("EARTH") ? 2 : name.Contains("WIND") ? 3 : 4;
		}

		public static ElementType Element(CreatureType type)
		{
			return Elements[Block(type)];
		}

		private static int Stage(CreatureType type)
		{
			int n = (int) type;
			return n < 125 ? n % 25 % 3 : 0;
		}

		private static CreatureType? Next(CreatureType type)
		{
			int n = (int) type;
			return n < 125 && Stage(type) < 2 && n % 25 < 24 ? (CreatureType) (n + 1) : (CreatureType?) null;
		}

		public static CreatureType CandyType(CreatureType type)
		{
			return (CreatureType) ((int) type - Stage(type));
		}

		public static List<CreatureType> Chain(CreatureType type)
		{
			var chain = new List<CreatureType> { CandyType(type) };
			while (Next(chain[chain.Count - 1]) != null)
			{
				chain.Add(Next(chain[chain.Count - 1]).Value);
			}
			return chain;
		}

		/// <summary>First stages of the four elements outside, of the dungeon block inside.</summary>
		public static CreatureType Spawn(Random random, bool dungeon)
		{
			int block = dungeon ? 4 : random.Next(4);
			return (CreatureType) (block * 25 + random.Next(9) * 3);
		}

		public static FUserCreature NewCreature(Account account, CreatureType name, int level)
		{
			var creature = new FUserCreature { id = account.NewId("cr"), name = name, level = Math.Max(1, level) };
			Refresh(creature);
			creature.hp = creature.totalHp;
			return creature;
		}

		/// <summary>Derives the stats from the species and level.</summary>
		public static void Refresh(FUserCreature c)
		{
			int n = (int) c.name, stage = Stage(c.name);
			string element = Element(c.name).ToString();
			c.elementType = Element(c.name);
			c.candyType = CandyType(c.name);
			c.attackValue = 10 + 6 * stage + n * 7 % 10;
			c.staminaValue = 10 + 6 * stage + n * 3 % 10;
			c.baseCp = (c.attackValue + c.staminaValue) * (stage + 1);
			c.cp = Math.Max(10, c.baseCp * (c.level + 4) / 5);
			float ratio = c.totalHp > 0 ? c.hp / c.totalHp : 1;
			c.totalHp = c.staminaValue * (2 + c.level / 5f);
			c.hp = (float) Math.Round(c.totalHp * ratio, 2);
			c.mainSkill = c.mainSkill == "TACKLE" ? "TACKLE" : element + "_BITE";
			c.chargedSkill = c.chargedSkill == "STRUGGLE" ? "STRUGGLE" : element + "_BLAST";
			c.mainSkillDps = c.attackValue * (c.mainSkill == "TACKLE" ? 0.25f : 0.2f) * (1 + c.level / 20f);
			c.mainSkillEps = 10;
			c.chargedSkillDps = c.attackValue * (c.chargedSkill == "STRUGGLE" ? 0.5f : 0.4f) * (1 + c.level / 20f);
			c.chargedSegments = 3 - stage;
			c.improvable = c.level < MaxLevel;
			c.improveCandiesCost = 1 + c.level / 10;
			c.improveDustCost = 200 * (1 + c.level / 10);
			c.possibleEvolutions = new Dictionary<CreatureType, int>();
			if (Next(c.name) != null)
			{
				c.possibleEvolutions[Next(c.name).Value] = 25 * (stage + 1);
			}
		}

		/// <summary>A copy that takes a fight's damage instead of the creature (an arena's defenders heal after each fight).</summary>
		public static FUserCreature Copy(FUserCreature c)
		{
			var copy = new FUserCreature { id = c.id, name = c.name, alias = c.alias, level = c.level, mainSkill = c.mainSkill, chargedSkill = c.chargedSkill };
			Refresh(copy);
			copy.hp = copy.totalHp;
			return copy;
		}

		/// <summary>Water beats fire, fire earth, earth wind, wind water.</summary>
		public static FFightCreature Fighter(FUserCreature c, bool attacker)
		{
			int e = Array.IndexOf(Elements, c.elementType);
			return new FFightCreature
			{
				id = c.id, name = c.name, alias = c.alias, type = c.elementType, cp = c.cp, baseCp = c.baseCp, hp = c.hp, totalHp = c.totalHp, attacker = attacker,
				increasedDmgTo = e < 4 ? Elements[(e + 1) % 4] : (ElementType?) null, decreasedDmgTo = e < 4 ? Elements[(e + 3) % 4] : (ElementType?) null,
				chargedSkill = c.chargedSkill, mainSkillDps = c.mainSkillDps, mainSkillSpeed = 1, mainSkillQuality = SkillQuality.MEDIUM, mainSkillTtl = 1,
				chargedSkillDps = c.chargedSkillDps, chargedSkillSpeed = 1.5f, chargedSkillQuality = SkillQuality.HIGH, chargedSkillTtl = 1.5f,
				holdTimeForChargedSkill = 0.5f, specAttackCoef = 1, dodgeDamageRatio = 0.25f, rightElementAttackCoef = 1.25f, wrongElementAttackCoef = 0.8f,
				energySegments = c.chargedSegments, incomingEnergyOnAttack = 10, dodgeMoveTime = 0.3f, dodgeAngle = 30
			};
		}

		// ---- account views

		public static FConfig Config(Game game)
		{
			return new FConfig
			{
				serverTime = game.Now, mapVersion = 1, fogStartDistance = 400, fogEndDistance = 800, cameraFieldOfView = 40,
				distanceToLoadTiles = 1000, distanceToUnloadTiles = 2000, newsCheckIntervalSeconds = 600,
				maxSpeedToPlay = 15, delayForCheckMaxSpeedToPlay = 60, highSpeedDurationRequiredForWarning = 10,
				desiredGpsAccuracy = 50, delayToDisableGameBecauseOfLowGPSAccuracy = 30,
				updateRequestPeriodSeconds = 10, updateRequestCooldownSeconds = 2, updateRequestIgnoreWorseAccuracyCooldownSeconds = 5, updateRequestMinimalDistance = 10,
				creaturesDelayVisibility = 0.5f, buildingsVisionRadius = 300, encounterDelaySinceStartup = 5,
				superVisionRadius = 300, superVisionEffectInterval = 3, activationRadiusFactor = 1.5f, activationRadiusDuration = 10 * 60 * 1000,
				avatarMoveMaxDistanceRun = 100, avatarMoveReturnToRealPositionTimeout = 5, avatarMoveReturnToRealPositionDuration = 1,
				avatarMoveExtrapolationMaxRunawayDistance = 20, avatarMoveRunSpeed = 10,
				monsterLevelPerUserLevel = 2, monsterMaxLevel = MaxLevel,
				congratulationLayerLevels = new[] { 5, 10, 20 }, arenaLayerLevels = new[] { 4, 9, 19 }, arenaLevelsThreshold = new[] { 0, 1000, 3000, 6000, 10000, 15000, 21000, 28000, 36000, 45000 },
				timeLimitPerDefender = 60, maxClientPauseDuration = 300, defenderBaseAttackBeforeChargedMin = 3, defenderBaseAttackBeforeChargedMax = 6,
				wizardEnhanceCount = 5, battlesEnhancedLimitPrice = 50,
				maxAngularVelocity = 30, angularDrag = 0.5f, ballCurve = 0.5f, xVelocityFactor = 1, xVelocityFactorSpin = 1.2f, yVelocityFactor = 1, throwSensitivity = 1, spinGain = 1,
				catchPopup = new SortedDictionary<float, string> { { 0.5f, "key.catch.popup.NICE" }, { 0.8f, "key.catch.popup.GREAT" }, { 1.01f, "key.catch.popup.EXCELLENT" } },
				wizardAvailableFromLevel = 5, altarAvailableFromLevel = 5, dailyQuestAvailableFromLevel = 1, weeklyQuestAvailableFromLevel = 1,
				stopUsageHintTillLevel = 3, personalizationPrice = 50,
				artifactSellPrice = Enum.GetValues(typeof(ArtifactName)).Cast<ArtifactName>().ToDictionary(a => a, a => 100 * (1 + (int) a % 5)),
				runes = Enum.GetValues(typeof(RecipeType)).Cast<RecipeType>().ToDictionary(r => r, r => Runes(r).Cast<object>().ToList())
			};
		}

		public static List<ItemType> Runes(RecipeType recipe)
		{
			int r = (int) recipe;
			return new List<ItemType> { ItemType.RUNE_1 + r, ItemType.RUNE_2 + r, ItemType.RUNE_4 + r % 3 };
		}

		public static int NextLevelExp(int level)
		{
			return 1000 * level;
		}

		public static FUserInfo UserInfo(Game game, Account a)
		{
			return new FUserInfo { userId = a.userId, nickname = a.nickname, avatarAppearanceDetails = a.avatar, alliance = a.alliance, newLicense = a.licence < game.licence ? game.licence : 0 };
		}

		public static float Radius(Game game, Account a)
		{
			return ActivationRadius * (a.ActiveBuff(BuffType.ACTIVATION_RADIUS_IMPROVE, game.Now) != null ? Config(game).activationRadiusFactor : 1);
		}

		public static FAvaUpdate AvaUpdate(Game game, Account a)
		{
			long now = game.Now;
			a.buffs.RemoveAll(b => b.until <= now);
			var buddy = a.creatures.Find(c => c.id == a.buddyId);
			var superVision = a.ActiveBuff(BuffType.SUPER_VISION, now);
			var incense = a.ActiveBuff(BuffType.INCENCE, now);
			return new FAvaUpdate
			{
				level = a.level, exp = a.exp / (float) NextLevelExp(a.level), currentExperience = a.exp, nextLevelExperience = NextLevelExp(a.level),
				registerDate = a.registerDate, totalDistanceF = a.walked, coins = a.coins, dust = a.dust,
				candies = new Dictionary<CreatureType, int>(a.candies),
				buddy = buddy == null ? null : new FBuddy
				{
					creature = buddy.name, alias = buddy.alias, candyType = buddy.candyType, currentWalkedF = a.buddyWalked % 2000,
					distanceForCandies = 2000, totalWalkedF = a.buddyWalked, totalCandies = a.buddyCandies
				},
				buffs = a.buffs.Select(b => new FBuff { buffType = b.type, timeLeft = b.until - now, duration = b.until - b.from, timeToActivation = Math.Max(0, b.from - now) }).ToList(),
				artifacts = new List<ArtifactName>(a.artifacts), wearArtifacts = new List<ArtifactName>(a.worn), artifactDustFactor = 1,
				isArtifactsBagFull = a.artifacts.Count >= 20, isBagFull = BagCount(a) >= a.bagSize, isEggBagFull = a.eggs.Count >= MaxEggs,
				recipes = new List<RecipeType>(a.recipes), altarCoords = a.altarCoords, dungeonId = a.dungeonId, activationRadius = Radius(game, a),
				scoutChargesLeft = a.scoutCharges, scoutRadius = 200, slugLeftTime = (int) Math.Max(0, (a.slugUntil - now) / 1000),
				superVisionLeftTime = superVision == null ? 0 : superVision.until - now, superVisionDuration = superVision == null ? 0 : superVision.until - superVision.from,
				superVisionCenter = superVision == null ? null : a.superVisionCenter,
				incenseLeftTime = incense == null ? 0 : incense.until - now, incenseDuration = incense == null ? 0 : incense.until - incense.from
			};
		}

		private static bool IsIncubator(ItemType type)
		{
			return type == ItemType.INCUBATOR_1 || type == ItemType.INCUBATOR_3 || type == ItemType.INCUBATOR_PERPETUAL;
		}

		public static int BagCount(Account a)
		{
			return a.bag.Sum(kv => kv.Value);
		}

		/// <summary>Incubators are listed by kind, as many as are not used up.</summary>
		public static FBagUpdate Bag(Account a)
		{
			var items = a.bag.Select(kv => new FBagItem { type = kv.Key, count = kv.Value, stack = true, removable = true }).ToList();
			foreach (var group in a.incubators.Where(i => i.roostBuildingId == null).GroupBy(i => i.usagesLeft > 100000 ? ItemType.INCUBATOR_PERPETUAL : ItemType.INCUBATOR_1))
			{
				items.Add(new FBagItem { type = group.Key, count = group.Count(), stack = false, removable = false });
			}
			return new FBagUpdate { items = items, allowedItemsSize = a.bagSize, lockedRunes = new List<ItemType>() };
		}

		public static FCreadexEntry CreadexEntry(Account a, CreatureType name)
		{
			int caught;
			a.caught.TryGetValue(name, out caught);
			return new FCreadexEntry
			{
				name = name, element = Element(name), tier = Stage(name) + 1, seen = a.seen.Contains(name) || caught > 0, caughtQuantity = caught,
				chain = Chain(name).Select(c => new FCreadexChain { creature = c, seen = a.seen.Contains(c) || a.caught.ContainsKey(c), caught = a.caught.ContainsKey(c) }).ToList()
			};
		}

		public static FCreadex Creadex(Account a)
		{
			return new FCreadex { entries = Enum.GetValues(typeof(CreatureType)).Cast<CreatureType>().Select(c => CreadexEntry(a, c)).ToList() };
		}

		/// <summary>Registers a creature; answers the creadex when its species is caught for the first time.</summary>
		public static FCreadex Register(Account a, FUserCreature creature)
		{
			if (a.creatures.Count >= a.storageSize)
			{
				throw new ServiceError("CREATURE_STORAGE_FULL");
			}
			a.creatures.Add(creature);
			int caught;
			a.caught.TryGetValue(creature.name, out caught);
			a.caught[creature.name] = caught + 1;
			a.seen.Add(creature.name);
			return caught == 0 ? Creadex(a) : null;
		}

		// ---- buildings

		public static Place NewPlace(Game game, Site site)
		{
			var place = new Place();
			var random = new Random(site.seed);
			if ((site.type == BuildingType.ARENA || site.type == BuildingType.LIBRARY) && site.seed % 3 != 0)
			{
				var keeper = new Account { userId = "keeper" + site.seed % 1000, nickname = "Keeper" + site.seed % 100, level = 10 };
				place.owner = (AllianceType) (site.seed % 2);
				place.prestige = site.seed % 5000;
				for (int i = site.type == BuildingType.ARENA ? 1 + site.seed % 3 : 1; i > 0; i--)
				{
					place.defenders.Add(new KeyValuePair<Account, FUserCreature>(keeper, NewCreature(keeper, Spawn(random, false), 5 + random.Next(15))));
				}
			}
			if (site.type == BuildingType.ALTAR)
			{
				place.ownerId = "keeper";
				place.ownerNickname = "Keeper";
				place.shared = site.seed % 2 == 0;
				place.passwordHash = place.shared ? Md5(AltarSalt + AltarPassword) : null;
				place.recipe = (RecipeType) (site.seed % 3);
			}
			return place;
		}

		public static string Md5(string text)
		{
			using (var md5 = MD5.Create())
			{
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
			}
		}

		public static FBuilding Building(Game game, Account a, Site site)
		{
			long now = game.Now;
			var place = game.Place(site);
			var building = new FBuilding { id = site.id, type = site.type, coords = site.coords, dungeonId = site.dungeonId, expirationTime = site.expires, casted = site.expires > 0 };
			switch (site.type)
			{
				case BuildingType.STOP:
				case BuildingType.DUNGEON_STOP:
				case BuildingType.PORTAL:
					long until;
					building.pitstop = new FPitstop
					{
						lureBy = place.lureUntil > now ? place.lureBy : null, lureTimeLeft = Math.Max(0, (place.lureUntil - now) / 1000f),
						personalized = place.personalizedUntil > now ? place.personalized : null,
						cooldown = a.cooldowns.TryGetValue(site.id, out until) && until > now
					};
					break;
				case BuildingType.ARENA:
				case BuildingType.LIBRARY:
					building.arena = new FArena { allianceType = place.owner, protectionTtl = Math.Max(0, (place.protectedUntil - now) / 1000f) };
					break;
				case BuildingType.ALTAR:
					building.altar = new FAltar { ownerId = place.ownerId, sharedWithEmptyPassword = place.shared && place.passwordHash == null };
					break;
			}
			return building;
		}

		/// <summary>Too far when the reported position is beyond the activation radius (plus the fix's accuracy, at most 20 m).</summary>
		public static void CheckNear(Game game, Account a, GeoCoordsWithAccuracy from, GeoCoords target)
		{
			var position = from == null ? a.position : new GeoCoords { latitude = from.latitude, longitude = from.longitude };
			float slack = from == null ? 5 : Math.Min(20, Math.Max(5, from.horizontalAccuracy));
			if (position == null || Map.Distance(position, target) > Radius(game, a) + slack)
			{
				throw new ServiceError("TOO_FAR");
			}
		}

		public static int CombinedName(Site site)
		{
			return site.seed % 10 * 1000 + site.seed / 10 % 10;
		}

		// ---- loot

		public static FLoot Loot()
		{
			return new FLoot { lootList = new List<FBaseLootItem>() };
		}

		/// <summary>Eggs go to the egg list and incubators to the incubators; the rest into the bag.</summary>
		public static void Give(Account a, ItemType type, int qty, FLoot loot)
		{
			if (qty <= 0)
			{
				return;
			}
			if (Array.IndexOf(Eggs, type) >= 0)
			{
				for (int i = 0; i < qty && a.eggs.Count < MaxEggs; i++)
				{
					a.eggs.Add(NewEgg(a, type, false));
				}
			}
			else if (IsIncubator(type))
			{
				for (int i = 0; i < qty; i++)
				{
					a.incubators.Add(new FIncubator { incubatorId = a.NewId("inc"), usagesLeft = type == ItemType.INCUBATOR_3 ? 3 : type == ItemType.INCUBATOR_1 ? 1 : int.MaxValue, slotIndex = -1 });
				}
			}
			else
			{
				a.bag[type] = a.Count(type) + qty;
			}
			loot.lootList.Add(new FLootItemItem { item = type, qty = qty });
		}

		public static FEgg NewEgg(Account a, ItemType type, bool roost)
		{
			int km = type == ItemType.EGG_KM_2 ? 2 : type == ItemType.EGG_KM_5 ? 5 : type == ItemType.EGG_KM_10 ? 10 : 0;
			return new FEgg { id = a.NewId("egg"), eggType = type, totalDistance = roost ? 1 : km * 1000, isEggForRoost = roost };
		}

		public static void Dust(Account a, int qty, FLoot loot)
		{
			a.dust += qty;
			loot.lootList.Add(new FLootItemDust { qty = qty });
		}

		public static void Coins(Account a, int qty, FLoot loot)
		{
			a.coins += qty;
			loot.lootList.Add(new FLootItemCoins { qty = qty });
		}

		public static void Candy(Account a, CreatureType type, int qty, bool fromBuddy, FLoot loot)
		{
			int have;
			a.candies.TryGetValue(type, out have);
			a.candies[type] = have + qty;
			loot.lootList.Add(new FLootItemCandy { candyType = type, qty = qty, fromBuddy = fromBuddy });
		}

		/// <summary>Experience (doubled by the booster); each level reached gives balls, potions and a journal record.</summary>
		public static void Exp(Game game, Account a, int qty, FLoot loot)
		{
			if (a.ActiveBuff(BuffType.EXPERIENCE_BOOSTER, game.Now) != null)
			{
				qty *= 2;
			}
			loot.lootList.Add(new FLootItemExp { qty = qty });
			a.exp += qty;
			while (a.exp >= NextLevelExp(a.level) && a.level < MaxLevel)
			{
				a.exp -= NextLevelExp(a.level);
				a.level++;
				var levelLoot = Loot();
				Give(a, ItemType.MAGIC_BALL_SIMPLE, 10, levelLoot);
				Give(a, ItemType.POTION_HEAL_1, 5, levelLoot);
				Coins(a, 10 * a.level, levelLoot);
				loot.lootList.AddRange(levelLoot.lootList);
				Journal(game, a, EventLogType.LEVEL_UP, levelLoot, LogDetailsType.LEVEL, a.level);
			}
		}

		/// <summary>Three stop items (six with double drop), more of a kind at a personalized stop, sometimes an egg.</summary>
		public static FLoot StopLoot(Game game, Account a, Place place)
		{
			long now = game.Now;
			var loot = Loot();
			int count = a.ActiveBuff(BuffType.DOUBLE_DROP_FROM_STOPS, now) != null ? 6 : 3;
			var random = game.random;
			for (int i = 0; i < count; i++)
			{
				int roll = random.Next(10);
				Give(a, roll < 6 ? Balls[random.Next(a.level < 5 ? 1 : 3)] : roll < 8 ? ItemType.POTION_HEAL_1 : roll < 9 ? ItemType.FOOD_CATCH_CHANCE : ItemType.RUNE_1 + random.Next(6), 1 + random.Next(2), loot);
			}
			if (place.personalizedUntil > now)
			{
				switch (place.personalized.Value)
				{
					case PersonalizedStop.BALLS: Give(a, ItemType.MAGIC_BALL_NORMAL, 3, loot); break;
					case PersonalizedStop.HEALS: Give(a, ItemType.POTION_HEAL_2, 2, loot); break;
					case PersonalizedStop.RESURRECTIONS: Give(a, ItemType.POTION_RESURRECTION_1, 1, loot); break;
					case PersonalizedStop.EGGS: Give(a, Eggs[1 + random.Next(3)], 1, loot); break;
					case PersonalizedStop.FOODS: Give(a, ItemType.FOOD_MORE_DUST + random.Next(3), 1, loot); break;
				}
			}
			else if (random.Next(4) == 0 && a.eggs.Count < MaxEggs)
			{
				Give(a, Eggs[random.Next(4)], 1, loot);
			}
			Exp(game, a, 50, loot);
			return loot;
		}

		// ---- journal and quests

		public static void Journal(Game game, Account a, EventLogType type, FLoot loot, params object[] details)
		{
			var record = new FJournalRecord { date = game.Now, type = type, details = new Dictionary<string, string>() };
			for (int i = 0; i + 1 < details.Length; i += 2)
			{
				record.details[details[i].ToString()] = details[i + 1].ToString();
			}
			if (loot != null)
			{
				var items = loot.lootList.OfType<FLootItemItem>().GroupBy(l => l.item.ToString()).ToDictionary(g => g.Key, g => g.Sum(l => l.qty));
				var candies = loot.lootList.OfType<FLootItemCandy>().GroupBy(l => l.candyType.ToString()).ToDictionary(g => g.Key, g => g.Sum(l => l.qty));
				var buffs = loot.lootList.OfType<FLootItemBuff>().GroupBy(l => l.buff.type.ToString()).ToDictionary(g => g.Key, g => g.Sum(l => l.qty));
				var instant = loot.lootList.OfType<FLootItemInstantUseItem>().GroupBy(l => l.item.ToString()).ToDictionary(g => g.Key, g => g.Sum(l => l.qty));
				record.details[LogDetailsType.LOOT_ARTIFACTS.ToString()] = Json(loot.lootList.OfType<FLootItemArtifact>().Select(l => l.artifact.ToString()));
				record.details[LogDetailsType.LOOT_RECIPE.ToString()] = Json(loot.lootList.OfType<FLootItemRecipe>().Select(l => l.recipe.ToString()));
				record.details[LogDetailsType.LOOT_ITEMS.ToString()] = Json(items);
				record.details[LogDetailsType.LOOT_CANDY.ToString()] = Json(candies);
				record.details[LogDetailsType.LOOT_BUFF.ToString()] = Json(buffs);
				record.details[LogDetailsType.LOOT_INSTANT_USE_ITEMS.ToString()] = Json(instant);
				record.details[LogDetailsType.LOOT_DUST.ToString()] = loot.lootList.OfType<FLootItemDust>().Sum(l => l.qty).ToString();
				record.details[LogDetailsType.LOOT_EXP.ToString()] = loot.lootList.OfType<FLootItemExp>().Sum(l => l.qty).ToString();
				record.details[LogDetailsType.LOOT_COIN.ToString()] = loot.lootList.OfType<FLootItemCoins>().Sum(l => l.qty).ToString();
			}
			a.journal.Insert(0, record);
		}

		private static string Json(IEnumerable<string> values)
		{
			return "[" + string.Join(",", values.Select(v => "\"" + v + "\"")) + "]";
		}

		private static string Json(Dictionary<string, int> values)
		{
			return "{" + string.Join(",", values.Select(kv => "\"" + kv.Key + "\":" + kv.Value)) + "}";
		}

		/// <summary>A new daily quest each day, drawn from the day and the account.</summary>
		public static FDailyQuest Daily(Game game, Account a)
		{
			long day = game.Now / (24 * 60 * 60 * 1000);
			if (a.daily == null || a.daily.nextDailyQuestIn <= game.Now)
			{
				var random = new Random(Map.Hash(day, a.userId.GetHashCode()));
				QuestType[] types = { QuestType.CAPTURE_WILD_MONSTER, QuestType.CAPTURE_WILD_MONSTER_ELEMENT, QuestType.OPEN_EGGS, QuestType.OPEN_CHEST, QuestType.CHAIN_OF_STOP, QuestType.WIN_ARENA_MONSTER };
				var type = types[random.Next(types.Length)];
				a.daily = new FDailyQuest
				{
					id = "q" + day + "." + random.Next(1000), type = type, count = QuestCount(type),
					elementType = type == QuestType.CAPTURE_WILD_MONSTER_ELEMENT ? Elements[random.Next(4)] : (ElementType?) null,
					nextDailyQuestIn = (day + 1) * 24 * 60 * 60 * 1000
				};
			}
			return a.daily;
		}

		/// <summary>One egg or chest to open, three of anything else.</summary>
		public static int QuestCount(QuestType type)
		{
			return type == QuestType.OPEN_EGGS || type == QuestType.OPEN_CHEST ? 1 : 3;
		}

		/// <summary>The daily quest as the client shows it: nextDailyQuestIn counts down the seconds until it may be changed.</summary>
		public static FDailyQuest DailyView(Game game, Account a)
		{
			var quest = Daily(game, a);
			long until;
			a.cooldowns.TryGetValue("daily", out until);
			return new FDailyQuest { id = quest.id, type = quest.type, elementType = quest.elementType, progress = quest.progress, count = quest.count, nextDailyQuestIn = Math.Max(0, (until - game.Now) / 1000) };
		}

		/// <summary>Counts an event towards the daily quest; completing it adds an FQuestCompleted to items.</summary>
		public static void Progress(Game game, Account a, QuestType type, ElementType? element, List<FBaseItemUpdate> items)
		{
			var quest = Daily(game, a);
			bool counts = quest.type == type || quest.type == QuestType.CAPTURE_WILD_MONSTER_ELEMENT && type == QuestType.CAPTURE_WILD_MONSTER && quest.elementType == element;
			if (!counts || quest.progress >= quest.count)
			{
				return;
			}
			quest.progress++;
			if (quest.progress == quest.count)
			{
				var loot = Loot();
				Give(a, ItemType.MAGIC_BALL_GOOD, 5, loot);
				Dust(a, 500, loot);
				Exp(game, a, 500, loot);
				Journal(game, a, EventLogType.DAILY_QUEST_COMPLETED, loot, LogDetailsType.QUEST_TYPE, quest.type);
				items.Add(new FQuestCompleted { loot = loot });
			}
		}

		/// <summary>A 1x1 picture standing for a piece of the weekly treasure map.</summary>
		public static readonly sbyte[] Fragment = Array.ConvertAll(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="), b => (sbyte) b);

		public const int Fragments = 9;

		public static FWeeklyQuest Weekly(Game game, Account a)
		{
			long week = game.Now / (7L * 24 * 60 * 60 * 1000);
			if (a.weeklyUntil <= game.Now)
			{
				a.weeklyUntil = (week + 1) * 7L * 24 * 60 * 60 * 1000;
				a.fragments.Clear();
				a.treasureObelisk = null;
				a.weeklyDone = false;
			}
			return new FWeeklyQuest
			{
				completed = a.weeklyDone, allOpen = a.fragments.Count == Fragments, openFragments = new Dictionary<int, sbyte[]>(a.fragments),
				digFragments = new List<int>(), currentFragment = a.fragments.Count < Fragments ? a.fragments.Count : -1, nextWeeklyQuestIn = (a.weeklyUntil - game.Now) / 1000
			};
		}
	}
}
