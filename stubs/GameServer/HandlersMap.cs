// Stand-in for the game's server: the map update, buildings, chests, items used on the map, altars.
using System;
using System.Collections.Generic;
using System.Linq;
using ElriVex.Command;
using Gen;

namespace GameServer
{
	internal class MapService : Handlers
	{
		private const double DungeonRadius = 300;

		/// <summary>
		/// The avatar, the tiles whose buildings changed since the client cached them, the wild
		/// creatures and chests around, the dungeon, the quest route, then what happened: hatched
		/// eggs, buddy candy, an encounter at an elemental tower, the alliance choice, pending items.
		/// </summary>
		public FUpdate GetUpdate(FUpdateRequest request)
		{
			var a = Me;
			var fix = request.clientRequest.coordsWithAccuracy;
			var position = new GeoCoords { latitude = fix.latitude, longitude = fix.longitude };
			var events = new List<FBaseItemUpdate>();
			Walk(a, position, events);
			if (a.dungeonId != null && Map.Distance(position, Map.Find(game, a.dungeonId.Substring(1)).coords) > DungeonRadius)
			{
				a.dungeonId = null;
			}
			var update = Update(Rules.AvaUpdate(game, a), Buildings(game, a, position, request.tilesCache), Creatures(game, a, position, position), new FChestUpdate { chests = Map.Chests(game, a, position) });
			if (a.dungeonId != null)
			{
				update.items.Add(Map.Dungeon(game, a.dungeonId));
			}
			update.items.Add(new FArenaWithBattleUpdate { arenaWithBattle = new HashSet<string>(Map.Around(game, position, a.dungeonId).Where(s => game.places.ContainsKey(s.id) && game.places[s.id].battleUntil > Now).Select(s => s.id)) });
			update.items.Add(Route(game, a, position));
			Encounter(position, events);
			if (a.alliance == null && !a.allianceSeen && a.level >= 5 && a.done.Add("alliance-offer" + session.id))
			{
				events.Add(AllianceRequest(game));
			}
			events.AddRange(a.pending);
			a.pending.Clear();
			update.items.AddRange(events);
			return update;
		}

		/// <summary>
		/// Walking moves the incubated eggs and the buddy on; a jump over 2 km does not count. Every
		/// hatched egg comes with each update until it is opened.
		/// </summary>
		private void Walk(Account a, GeoCoords position, List<FBaseItemUpdate> events)
		{
			double step = a.position == null ? 0 : Map.Distance(a.position, position);
			a.position = position;
			if (step > 2000)
			{
				step = 0;
			}
			a.walked += (float) step;
			foreach (var incubator in a.incubators.Where(i => i.eggId != null && !a.hatched.ContainsKey(i.incubatorId)).ToList())
			{
				var egg = a.eggs.Find(e => e.id == incubator.eggId);
				long start;
				egg.passedDistance = egg.isEggForRoost && a.roostStarts.TryGetValue(egg.id, out start) ? (Now - start) / 3600000f : egg.passedDistance + (float) step;
				if (egg.passedDistance >= egg.totalDistance)
				{
					a.hatched[incubator.incubatorId] = egg;
					if (incubator.roostBuildingId != null)
					{
						incubator.usagesLeft = 0;
					}
				}
			}
			events.AddRange(a.hatched.Select(h => new FHatchedEggs { incubatorId = h.Key, egg = h.Value, loot = Rules.Loot() }));
			var buddy = a.creatures.Find(c => c.id == a.buddyId);
			if (buddy != null && (int) ((a.buddyWalked + step) / 2000) > (int) (a.buddyWalked / 2000))
			{
				var loot = Rules.Loot();
				Rules.Candy(a, buddy.candyType, 1, true, loot);
				a.buddyCandies++;
				Rules.Journal(game, a, EventLogType.BUDDY_FOUND_CANDY, null, LogDetailsType.CREATURE_NAME, buddy.name, LogDetailsType.CANDY_TYPE, buddy.candyType);
				events.Add(new FHatchedEggs { incubatorId = "", loot = loot });
			}
			a.buddyWalked += buddy == null ? 0 : (float) step;
		}

		/// <summary>Standing at an elemental tower offers a fight with a creature of its element, once per wild period.</summary>
		private void Encounter(GeoCoords position, List<FBaseItemUpdate> events)
		{
			var tower = Map.Around(game, position, Me.dungeonId).FirstOrDefault(s => s.type >= BuildingType.ELEMENTAL_FIRE && Map.Distance(s.coords, position) <= Rules.Radius(game, Me));
			string id = tower == null ? null : "e" + tower.id + "." + Now / Map.WildPeriod;
			if (id == null || Me.done.Contains(id) || session.encounter != null && session.encounter.id == id)
			{
				return;
			}
			int block = tower.type == BuildingType.ELEMENTAL_WATER ? 0 : tower.type == BuildingType.ELEMENTAL_FIRE ? 1 : tower.type == BuildingType.ELEMENTAL_EARTH ? 2 : tower.type == BuildingType.ELEMENTAL_WIND ? 3 : 4;
			var keeper = new Account { userId = "tower" };
			var defender = Rules.NewCreature(keeper, (CreatureType) (block * 25 + 1 + tower.seed % 8 * 3), 5 + Me.level);
			session.encounter = new Encounter { id = id, defender = defender };
			events.Add(new FEncounterDetails { id = id, creatureName = defender.name, creatureCp = defender.cp, creatureElementType = defender.elementType });
		}

		internal static FAllianceChooseRequest AllianceRequest(Game game)
		{
			int red = game.accounts.Values.Count(x => x.alliance == AllianceType.RED), blue = game.accounts.Values.Count(x => x.alliance == AllianceType.BLUE);
			return new FAllianceChooseRequest { recommendedType = red <= blue ? AllianceType.RED : AllianceType.BLUE, bonus = 100 };
		}

		/// <summary>For a chain-of-stops daily quest: the three nearest stops, the nearest usable one highlighted; otherwise no path.</summary>
		internal static FQuestUpdate Route(Game game, Account a, GeoCoords position)
		{
			var quest = Rules.Daily(game, a);
			if (quest.type != QuestType.CHAIN_OF_STOP || quest.progress >= quest.count || a.dungeonId != null)
			{
				return new FQuestUpdate();
			}
			var stops = Map.Around(game, position, null).Where(s => s.type == BuildingType.STOP).OrderBy(s => Map.Distance(s.coords, position)).Take(3).ToList();
			long until;
			var next = stops.FirstOrDefault(s => !a.cooldowns.TryGetValue(s.id, out until) || until <= game.Now);
			return new FQuestUpdate
			{
				path = stops.Select(s => new IdAndCoords { id = s.id, coords = s.coords }).ToList(),
				highlightBuilding = next == null ? null : new IdAndCoords { id = next.id, coords = next.coords }
			};
		}

		internal static FBuildingUpdate Buildings(Game game, Account a, GeoCoords position, Dictionary<FTile, long> cache)
		{
			var known = new Dictionary<string, long>();
			foreach (var kv in cache ?? new Dictionary<FTile, long>())
			{
				known[kv.Key.tile + "@" + kv.Key.dungeonId] = kv.Value;
			}
			var tiles = new Dictionary<FTile, FTileState>();
			var states = new Dictionary<string, FTileState>();
			foreach (var site in Map.Around(game, position, a.dungeonId))
			{
				string key = Map.TileKey(site.coords, site.dungeonId);
				long time, changed;
				game.tileChanged.TryGetValue(key, out changed);
				if (known.TryGetValue(key, out time) && time >= changed)
				{
					continue;
				}
				FTileState state;
				if (!states.TryGetValue(key, out state))
				{
					state = states[key] = new FTileState { time = game.Now, buildings = new List<FBuilding>() };
					tiles[new FTile { tile = Map.Tile(site.coords), dungeonId = site.dungeonId }] = state;
				}
				state.buildings.Add(Rules.Building(game, a, site));
			}
			return new FBuildingUpdate { tileBuildings = tiles };
		}

		/// <summary>Creatures within reach of the position, and on the radar around radarCenter.</summary>
		internal static FCreatureUpdate Creatures(Game game, Account a, GeoCoords position, GeoCoords radarCenter)
		{
			var near = Map.Wilds(game, a, position).Where(w => Map.Near(w, position)).ToList();
			foreach (var wild in near)
			{
				a.seen.Add(wild.name);
			}
			Func<Wild, FWildCreature> view = w => new FWildCreature
			{
				id = w.id, name = w.name, coords = w.coords, ttl = (w.until - game.Now) / 1000f, relatedBuildingId = w.buildingId,
				incenseUserId = w.incenseUserId, scaleCollider = 1, entry = Rules.CreadexEntry(a, w.name)
			};
			return new FCreatureUpdate { wilds = near.Select(view).ToList(), inRadar = Map.Wilds(game, a, radarCenter).Select(view).ToList() };
		}

		internal static Site Site(Game game, FBuildingRequest request, params BuildingType[] types)
		{
			var site = request == null ? null : Map.Find(game, request.id);
			if (site == null || types.Length > 0 && !types.Contains(site.type))
			{
				throw new ServiceError("BUILDING_NOT_FOUND");
			}
			return site;
		}

		/// <summary>
		/// A stop gives loot and a cooldown (none while it lasts), a portal leads into its dungeon,
		/// an arena or library shows its details, an obelisk its quests.
		/// </summary>
		public FUpdate TryUseBuilding(FClientRequest clientRequest, FBuildingRequest buildingRequest)
		{
			var a = Me;
			var site = Site(game, buildingRequest);
			switch (site.type)
			{
				case BuildingType.STOP:
				case BuildingType.DUNGEON_STOP:
					Rules.CheckNear(game, a, clientRequest.coordsWithAccuracy, site.coords);
					long until;
					if (a.cooldowns.TryGetValue(site.id, out until) && until > Now)
					{
						return Update(Rules.Building(game, a, site));
					}
					if (Rules.BagCount(a) >= a.bagSize)
					{
						throw new ServiceError("BAG_FULL");
					}
					var items = new List<FBaseItemUpdate>();
					var loot = Rules.StopLoot(game, a, game.Place(site));
					if (site.type == BuildingType.DUNGEON_STOP && site.seed % 3 == 0 && a.eggs.Count < Rules.MaxEggs && !a.done.Contains("roost-egg" + site.id))
					{
						a.done.Add("roost-egg" + site.id);
						a.eggs.Add(Rules.NewEgg(a, ItemType.EGG_KM_5, true));
						loot.lootList.Add(new FLootItemItem { item = ItemType.EGG_KM_5, qty = 1 });
					}
					a.cooldowns[site.id] = Now + Rules.StopCooldown / (a.worn.Any(w => w.ToString().StartsWith("ARTIFACT_STOP_CD_REDUCE")) ? 2 : 1);
					Rules.Progress(game, a, QuestType.CHAIN_OF_STOP, null, items);
					items.InsertRange(0, new FBaseItemUpdate[] { loot, Rules.Building(game, a, site), Rules.AvaUpdate(game, a) });
					return new FUpdate { items = items };
				case BuildingType.PORTAL:
					Rules.CheckNear(game, a, clientRequest.coordsWithAccuracy, site.coords);
					if (site.dungeonId != null)
					{
						return LeaveDungeon(clientRequest);
					}
					a.dungeonId = "D" + site.id;
					return Update(Rules.AvaUpdate(game, a), Map.Dungeon(game, a.dungeonId), Buildings(game, a, site.coords, null), Creatures(game, a, site.coords, site.coords),
						new FChestUpdate { chests = Map.Chests(game, a, site.coords) });
				case BuildingType.ARENA:
				case BuildingType.LIBRARY:
					return Update(ArenaDetails(game, a, site));
				case BuildingType.OBELISK:
					return Update(PlayerService.Obelisk(game, a, site, null));
				default:
					return Update(Rules.Building(game, a, site));
			}
		}

		internal static FArenaDetails ArenaDetails(Game game, Account a, Site site)
		{
			var place = game.Place(site);
			long now = game.Now;
			int[] thresholds = Rules.Config(game).arenaLevelsThreshold;
			int level = thresholds.Count(t => t <= place.prestige);
			bool mine = place.defenders.Any(d => d.Key == a);
			int held = game.places.Values.Count(p => p.defenders.Any(d => d.Key == a));
			return new FArenaDetails
			{
				id = site.id, coords = site.coords, combinedName = Rules.CombinedName(site), buildingType = site.type, level = level, currentExp = place.prestige,
				nextLevelExp = level < thresholds.Length ? thresholds[level] : place.prestige, minUseLevel = 1, ownerAlliance = place.owner,
				defenders = place.defenders.Select(d => new FDefenderDetails
				{
					creatureName = d.Value.name, creatureAlias = d.Value.alias, creatureCp = d.Value.cp, elementType = d.Value.elementType,
					ownerName = d.Key.nickname, ownerLevel = d.Key.level, allianceType = place.owner ?? AllianceType.RED, userAppearance = d.Key.avatar
				}).ToList(),
				canAddDefender = a.alliance != null && (place.owner == null || place.owner == a.alliance) && !mine && place.defenders.Count < (site.type == BuildingType.ARENA ? 6 : 1),
				canAttack = a.alliance != null && place.defenders.Count > 0 && (place.protectedUntil <= now || place.owner == a.alliance),
				hasRemoteBuildingControlAction = mine, protectionRemainingTime = Math.Max(0, (place.protectedUntil - now) / 1000),
				capturableGeoPointsLimitReached = held >= 10, allianceChooseRequest = a.alliance == null ? AllianceRequest(game) : null
			};
		}

		/// <summary>Shows the creatures around the scouted point on the radar; each scout uses a charge.</summary>
		public FUpdate Scout(FScoutRequest request)
		{
			var a = Me;
			if (a.scoutCharges <= 0)
			{
				throw new ServiceError("NO_SCOUT_CHARGES");
			}
			a.scoutCharges--;
			var fix = request.clientRequest.coordsWithAccuracy;
			var position = fix == null ? a.position : new GeoCoords { latitude = fix.latitude, longitude = fix.longitude };
			return Update(Rules.AvaUpdate(game, a), Creatures(game, a, position, request.scoutCoords));
		}

		public FUpdate LeaveDungeon(FClientRequest clientRequest)
		{
			var a = Me;
			var fix = clientRequest.coordsWithAccuracy;
			var position = fix == null ? a.position : new GeoCoords { latitude = fix.latitude, longitude = fix.longitude };
			a.dungeonId = null;
			return Update(Rules.AvaUpdate(game, a), Buildings(game, a, position, null), Creatures(game, a, position, position), new FChestUpdate { chests = Map.Chests(game, a, position) });
		}

		/// <summary>Opens a chest within reach at once; its loot comes with the next map update.</summary>
		public object StartOpeningChest(FChest chest)
		{
			var a = Me;
			var found = a.position == null ? null : Map.Chests(game, a, a.position).Find(c => c.id == chest.id);
			if (found == null)
			{
				throw new ServiceError("CHEST_NOT_FOUND");
			}
			Rules.CheckNear(game, a, null, found.coords);
			a.done.Add(found.id);
			var loot = Rules.Loot();
			var random = game.random;
			Rules.Coins(a, 5 + random.Next(16), loot);
			Rules.Dust(a, 100 + random.Next(200), loot);
			Rules.Give(a, ItemType.MAGIC_BALL_NORMAL, 2 + random.Next(3), loot);
			Rules.Give(a, random.Next(2) == 0 ? ItemType.POTION_HEAL_2 : ItemType.FOOD_CATCH_CHANCE, 1, loot);
			Rules.Exp(game, a, 100, loot);
			Rules.Journal(game, a, EventLogType.CHEST_OPENED, loot);
			var quest = new List<FBaseItemUpdate>();
			Rules.Progress(game, a, QuestType.OPEN_CHEST, null, quest);
			a.pending.Add(loot);
			a.pending.AddRange(quest);
			return null;
		}

		public FBuilding InsertLure(FBuildingRequest buildingRequest)
		{
			var a = Me;
			var site = Site(game, buildingRequest, BuildingType.STOP);
			Rules.CheckNear(game, a, null, site.coords);
			var place = game.Place(site);
			if (place.lureUntil > Now)
			{
				throw new ServiceError("ALREADY_LURED");
			}
			a.Take(ItemType.LURE, 1);
			place.lureBy = a.nickname;
			place.lureUntil = Now + 30 * 60 * 1000;
			game.Changed(site);
			return Rules.Building(game, a, site);
		}

		/// <summary>Personalizing costs the configured price and lasts an hour; only its author cancels it.</summary>
		public FBuilding PersonalizeBuilding(FBuildingRequest buildingRequest, PersonalizedStop type)
		{
			var a = Me;
			var site = Site(game, buildingRequest, BuildingType.STOP, BuildingType.DUNGEON_STOP);
			Rules.CheckNear(game, a, null, site.coords);
			var place = game.Place(site);
			a.Pay(Rules.Config(game).personalizationPrice);
			place.personalized = type;
			place.personalizedUntil = Now + 60 * 60 * 1000;
			place.ownerId = a.userId;
			game.Changed(site);
			return Rules.Building(game, a, site);
		}

		public FBuilding CancelBuildingPersonalization(FBuildingRequest buildingRequest)
		{
			var a = Me;
			var site = Site(game, buildingRequest, BuildingType.STOP, BuildingType.DUNGEON_STOP);
			var place = game.Place(site);
			if (place.personalizedUntil > Now && place.ownerId != a.userId)
			{
				throw new ServiceError("NOT_OWNER");
			}
			place.personalized = null;
			place.personalizedUntil = 0;
			game.Changed(site);
			return Rules.Building(game, a, site);
		}
	}

	internal class ItemService : Handlers
	{
		public bool DiscardItems(ItemType type, int count)
		{
			if (count <= 0 || Me.Count(type) < count)
			{
				return false;
			}
			Me.Take(type, count);
			return true;
		}

		private FAvaUpdate Use(ItemType item, BuffType buff, long duration)
		{
			Me.Take(item, 1);
			Me.buffs.RemoveAll(b => b.type == buff);
			Me.buffs.Add(new Buff { type = buff, from = Now, until = Now + duration });
			return Rules.AvaUpdate(game, Me);
		}

		public FAvaUpdate UseSuperVision(GeoCoords center)
		{
			Me.superVisionCenter = center;
			return Use(ItemType.SUPER_VISION, BuffType.SUPER_VISION, 10 * 60 * 1000);
		}

		public FAvaUpdate UseIncense()
		{
			return Use(ItemType.INCENSE, BuffType.INCENCE, 30 * 60 * 1000);
		}

		public FAvaUpdate UseExperienceBooster()
		{
			return Use(ItemType.EXPERIENCE_BOOSTER, BuffType.EXPERIENCE_BOOSTER, 30 * 60 * 1000);
		}

		/// <summary>Digging at the obelisk where the weekly map was completed finds its treasure and a golden egg.</summary>
		public FUpdate UseShovel(FClientRequest clientRequest)
		{
			var a = Me;
			a.Take(ItemType.SHOVEL, 1);
			var treasure = Map.Find(game, a.treasureObelisk);
			var fix = clientRequest.coordsWithAccuracy;
			var update = Update(Rules.AvaUpdate(game, a));
			if (a.weeklyDone || treasure == null || fix == null || Map.Distance(treasure.coords, new GeoCoords { latitude = fix.latitude, longitude = fix.longitude }) > Rules.Radius(game, a))
			{
				return update;
			}
			a.weeklyDone = true;
			var loot = Rules.Loot();
			Rules.Coins(a, 100, loot);
			Rules.Dust(a, 1000, loot);
			Rules.Exp(game, a, 1000, loot);
			var egg = Rules.NewEgg(a, ItemType.EGG_KM_0, false);
			string incubatorId = a.NewId("golden");
			a.hatched[incubatorId] = egg;
			Rules.Journal(game, a, EventLogType.WEEKLY_QUEST_COMPLETED, loot);
			update.items.Add(new FQuestCompleted { loot = loot, goldenEgg = new FHatchedEggs { incubatorId = incubatorId, egg = egg, loot = Rules.Loot() } });
			return update;
		}
	}

	/// <summary>
	/// An altar opens for its owner and, when shared, for anybody with the hash of the password it was
	/// put with (none for no password); its recipe needs one rune per slot, put by anybody, and only
	/// the owner casts it.
	/// </summary>
	internal class MagicService : Handlers
	{
		private Place Open(Site site, string passwordHash)
		{
			var place = game.Place(site);
			if (place.ownerId != Me.userId && (!place.shared || passwordHash != place.passwordHash))
			{
				throw new ServiceError("WRONG_PASSWORD");
			}
			return place;
		}

		private FAltarDetails Details(Site site)
		{
			var place = game.Place(site);
			return new FAltarDetails
			{
				buildingId = site.id, coords = site.coords, recipeName = place.recipe, ownerNickname = place.ownerNickname,
				runeOwnerNames = place.runes.ToDictionary(kv => kv.Key, kv => kv.Value.nickname),
				runeOwners = place.runes.ToDictionary(kv => kv.Key, kv => kv.Value.userId)
			};
		}

		private Site Mine(FBuildingRequest altar)
		{
			var site = MapService.Site(game, altar, BuildingType.ALTAR);
			if (game.Place(site).ownerId != Me.userId)
			{
				throw new ServiceError("NOT_OWNER");
			}
			return site;
		}

		private void ReturnRunes(Site site)
		{
			var place = game.Place(site);
			var runes = Rules.Runes(place.recipe);
			foreach (var rune in place.runes)
			{
				rune.Value.bag[runes[rune.Key]] = rune.Value.Count(runes[rune.Key]) + 1;
			}
			place.runes.Clear();
		}

		public FUpdate GetAltarDetailsV2(FBuildingRequest altar, string passwordHash)
		{
			var site = MapService.Site(game, altar, BuildingType.ALTAR);
			Open(site, passwordHash);
			return Update(Details(site));
		}

		/// <summary>One altar per player, from level altarAvailableFromLevel, with a recipe the player knows.</summary>
		public FUpdate PutAltar(GeoCoords coords, RecipeType recipe, bool shared, string passwordHash)
		{
			var a = Me;
			if (a.level < Rules.Config(game).altarAvailableFromLevel)
			{
				throw new ServiceError("LEVEL_TOO_LOW");
			}
			if (!a.recipes.Contains(recipe))
			{
				throw new ServiceError("NO_RECIPE");
			}
			if (a.altarCoords != null)
			{
				throw new ServiceError("ALTAR_EXISTS");
			}
			var site = new Site { id = "A" + a.userId, type = BuildingType.ALTAR, coords = coords, seed = Map.Hash(a.userId.GetHashCode()) };
			game.placed[site.id] = site;
			game.places[site.id] = new Place { ownerId = a.userId, ownerNickname = a.nickname, shared = shared, passwordHash = passwordHash, recipe = recipe };
			game.Changed(site);
			a.altarCoords = coords;
			return Update(Rules.AvaUpdate(game, a), MapService.Buildings(game, a, coords, null));
		}

		public FUpdate RemoveAltar(GeoCoords coords)
		{
			var a = Me;
			Site site;
			if (!game.placed.TryGetValue("A" + a.userId, out site))
			{
				throw new ServiceError("BUILDING_NOT_FOUND");
			}
			ReturnRunes(site);
			game.Changed(site);
			game.placed.Remove(site.id);
			game.places.Remove(site.id);
			a.altarCoords = null;
			return Update(Rules.AvaUpdate(game, a), MapService.Buildings(game, a, site.coords, null));
		}

		/// <summary>The spell of the recipe falls on the owner and on everyone who put a rune; the runes are used up.</summary>
		public FUpdate CastSpell(FBuildingRequest altar)
		{
			var site = Mine(altar);
			var place = game.Place(site);
			if (place.runes.Count < Rules.Runes(place.recipe).Count)
			{
				throw new ServiceError("RUNES_MISSING");
			}
			var type = place.recipe == RecipeType.RECIPE_DOUBLE_DROP_FROM_STOPS_1 ? BuffType.DOUBLE_DROP_FROM_STOPS
				: place.recipe == RecipeType.RECIPE_PERSONAL_STOP_FIELD_1 ? BuffType.PERSONAL_STOP_FIELD : BuffType.ACTIVATION_RADIUS_IMPROVE;
			long duration = type == BuffType.ACTIVATION_RADIUS_IMPROVE ? Rules.Config(game).activationRadiusDuration : 30 * 60 * 1000;
			foreach (var account in place.runes.Values.Concat(new[] { Me }).Distinct())
			{
				account.buffs.RemoveAll(b => b.type == type);
				account.buffs.Add(new Buff { type = type, from = Now, until = Now + duration });
			}
			place.runes.Clear();
			var update = Update(Rules.AvaUpdate(game, Me), Details(site));
			if (type == BuffType.PERSONAL_STOP_FIELD)
			{
				var stop = new Site { id = "S" + Me.NewId(""), type = BuildingType.STOP, coords = Map.Offset(site.coords, 20, 20), seed = Map.Hash(Now), expires = Now + duration };
				game.placed[stop.id] = stop;
				game.Changed(stop);
				update.items.Add(Rules.Building(game, Me, stop));
			}
			return update;
		}

		/// <summary>The runes in the altar are lost: the client is told the altar's details only, not its bag.</summary>
		public FAltarDetails ChangeAltarSpell(FBuildingRequest altar, RecipeType recipe)
		{
			var site = Mine(altar);
			if (!Me.recipes.Contains(recipe))
			{
				throw new ServiceError("NO_RECIPE");
			}
			game.Place(site).runes.Clear();
			game.Place(site).recipe = recipe;
			return Details(site);
		}

		/// <summary>Three runes of a kind make one of the next kind.</summary>
		public FBagUpdate ConvertRunes(ItemType rune)
		{
			if (rune < ItemType.RUNE_1 || rune >= ItemType.RUNE_6)
			{
				throw new ServiceError("CANNOT_CONVERT");
			}
			Me.Take(rune, 3);
			Me.bag[rune + 1] = Me.Count(rune + 1) + 1;
			return Rules.Bag(Me);
		}

		public FUpdate PutRune(FBuildingRequest altar, string passwordHash, int slot)
		{
			var site = MapService.Site(game, altar, BuildingType.ALTAR);
			var place = Open(site, passwordHash);
			var runes = Rules.Runes(place.recipe);
			if (slot < 0 || slot >= runes.Count || place.runes.ContainsKey(slot))
			{
				throw new ServiceError("SLOT_TAKEN");
			}
			Me.Take(runes[slot], 1);
			place.runes[slot] = Me;
			return Update(Details(site));
		}

		public FUpdate TakeRune(FBuildingRequest altar, string passwordHash, int slot)
		{
			var site = MapService.Site(game, altar, BuildingType.ALTAR);
			var place = Open(site, passwordHash);
			Account owner;
			if (!place.runes.TryGetValue(slot, out owner) || owner != Me && place.ownerId != Me.userId)
			{
				throw new ServiceError("NOT_OWNER");
			}
			var rune = Rules.Runes(place.recipe)[slot];
			owner.bag[rune] = owner.Count(rune) + 1;
			place.runes.Remove(slot);
			return Update(Details(site));
		}
	}
}
