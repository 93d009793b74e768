// Stand-in for the game's server: the player's creatures and eggs, catching, encounters and battles.
using System;
using System.Collections.Generic;
using System.Linq;
using ElriVex.Command;
using Gen;

namespace GameServer
{
	internal class UserCreatureService : Handlers
	{
		public FUserCreaturesList GetUserCreatures()
		{
			return new FUserCreaturesList { userCreatures = new List<FUserCreature>(Me.creatures) };
		}

		public FCreadex GetCreadex()
		{
			return Rules.Creadex(Me);
		}

		/// <summary>A hatched egg gives a creature of level 5 + 2 per km, candies, dust and experience.</summary>
		public FUserCreatureUpdate OpenHatchedEgg(string incubatorId)
		{
			var a = Me;
			FEgg egg;
			if (incubatorId == null || !a.hatched.TryGetValue(incubatorId, out egg))
			{
				throw new ServiceError("EGG_NOT_FOUND");
			}
			int km = (int) Math.Round(egg.isEggForRoost ? 5 : egg.totalDistance / 1000);
			var creature = Rules.NewCreature(a, Rules.Spawn(game.random, egg.isEggForRoost), 5 + 2 * km);
			var creadex = Rules.Register(a, creature);
			var loot = Rules.Loot();
			Rules.Candy(a, creature.candyType, 5 + km, false, loot);
			Rules.Dust(a, 200 + 50 * km, loot);
			Rules.Exp(game, a, 200, loot);
			a.hatched.Remove(incubatorId);
			a.eggs.Remove(egg);
			a.roostStarts.Remove(egg.id);
			var incubator = a.incubators.Find(i => i.incubatorId == incubatorId);
			if (incubator != null)
			{
				incubator.eggId = null;
				incubator.usagesLeft -= incubator.usagesLeft > 100000 ? 0 : 1;
				if (incubator.usagesLeft <= 0)
				{
					a.incubators.Remove(incubator);
				}
			}
			Rules.Journal(game, a, egg.isEggForRoost ? EventLogType.ROOST_EGG_HATCHED : EventLogType.EGG_HATCHED, null,
				LogDetailsType.CREATURE_NAME, creature.name, LogDetailsType.CREATURE_CP, creature.cp, LogDetailsType.EGG_DISTANCE, incubator == null ? 0 : (int) egg.totalDistance);
			var quest = new List<FBaseItemUpdate>();
			Rules.Progress(game, a, QuestType.OPEN_EGGS, null, quest);
			a.pending.AddRange(quest);
			return new FUserCreatureUpdate { creature = creature, avaUpdate = Rules.AvaUpdate(game, a), loot = loot, levelUpLoot = Rules.Loot(), creadex = creadex };
		}

		/// <summary>A roost egg's progress counts hours since it was put in (one hour to hatch).</summary>
		public FUserHatchingInfo GetHatchingInfo()
		{
			foreach (var start in Me.roostStarts)
			{
				var egg = Me.eggs.Find(e => e.id == start.Key);
				egg.passedDistance = Math.Min(egg.totalDistance, (Now - start.Value) / 3600000f);
			}
			return new FUserHatchingInfo { eggs = new List<FEgg>(Me.eggs), max = Rules.MaxEggs, incubators = new List<FIncubator>(Me.incubators) };
		}

		private FEgg Egg(string eggId, bool roost)
		{
			var egg = Me.eggs.Find(e => e.id == eggId);
			if (egg == null)
			{
				throw new ServiceError("EGG_NOT_FOUND");
			}
			if (egg.isHatching)
			{
				throw new ServiceError("EGG_HATCHING");
			}
			if (egg.isEggForRoost != roost)
			{
				throw new ServiceError(roost ? "EGG_NOT_FOR_ROOST" : "EGG_ONLY_ROOST");
			}
			return egg;
		}

		public object StartHatchingEgg(string eggId, string incubatorId)
		{
			var egg = Egg(eggId, false);
			var incubator = Me.incubators.Find(i => i.incubatorId == incubatorId && i.roostBuildingId == null);
			if (incubator == null || incubator.eggId != null)
			{
				throw new ServiceError("INCUBATOR_BUSY");
			}
			incubator.eggId = egg.id;
			egg.isHatching = true;
			egg.incubatorId = incubator.incubatorId;
			egg.passedDistance = 0;
			return null;
		}

		/// <summary>A roost has three slots; the egg hatches there after an hour.</summary>
		public object StartHatchingEggInRoost(string eggId, FBuildingRequest roost, int slotIndex)
		{
			var site = MapService.Site(game, roost, BuildingType.ROOST);
			Rules.CheckNear(game, Me, null, site.coords);
			var egg = Egg(eggId, true);
			if (slotIndex < 0 || slotIndex > 2 || Me.incubators.Any(i => i.roostBuildingId == site.id && i.slotIndex == slotIndex))
			{
				throw new ServiceError("SLOT_TAKEN");
			}
			var incubator = new FIncubator { incubatorId = Me.NewId("roost"), eggId = egg.id, usagesLeft = 1, roostBuildingId = site.id, slotIndex = slotIndex };
			Me.incubators.Add(incubator);
			egg.isHatching = true;
			egg.incubatorId = incubator.incubatorId;
			Me.roostStarts[egg.id] = Now;
			return null;
		}

		/// <summary>Heals a living damaged creature, or revives a dead one; 0 (nothing used) otherwise.</summary>
		public float UsePotion(ItemType potion, string creatureId)
		{
			var creature = Me.Creature(creatureId);
			bool revive = potion == ItemType.POTION_RESURRECTION_1 || potion == ItemType.POTION_RESURRECTION_2;
			if (revive != creature.hp <= 0 || creature.hp >= creature.totalHp)
			{
				return 0;
			}
			Me.Take(potion, 1);
			float heal = potion == ItemType.POTION_HEAL_1 ? 20 : potion == ItemType.POTION_HEAL_2 ? 50 : potion == ItemType.POTION_HEAL_3 ? 200
				: potion == ItemType.POTION_RESURRECTION_1 ? creature.totalHp / 2 : creature.totalHp;
			creature.hp = Math.Min(creature.totalHp, creature.hp + heal);
			return creature.hp;
		}

		public FUserCreature SetCreatureAlias(string creatureId, string alias)
		{
			if (alias != null && alias.Length > 16)
			{
				throw new ServiceError("ALIAS_TOO_LONG");
			}
			var creature = Me.Creature(creatureId);
			creature.alias = string.IsNullOrEmpty(alias) ? null : alias;
			return creature;
		}

		public object AddCreatureToGroup(string creatureId, int group)
		{
			Me.Creature(creatureId).group = group;
			return null;
		}

		/// <summary>Each creature transferred gives a candy of its kind; defenders stay.</summary>
		public FUpdate ConvertCreaturesToCandies(List<string> creatureIds, bool sendUpdate)
		{
			var creatures = creatureIds.Select(Me.Creature).ToList();
			if (creatures.Any(c => c.isArenaDefender))
			{
				throw new ServiceError("CREATURE_IS_DEFENDER");
			}
			var loot = Rules.Loot();
			foreach (var creature in creatures)
			{
				Me.creatures.Remove(creature);
				Me.buddyId = Me.buddyId == creature.id ? null : Me.buddyId;
				Rules.Candy(Me, creature.candyType, 1, false, loot);
			}
			var update = Update(loot);
			if (sendUpdate)
			{
				update.items.Add(Rules.AvaUpdate(game, Me));
			}
			return update;
		}

		/// <summary>A level more for candies and dust, up to twice the player's level.</summary>
		public FUserCreatureUpdate EnhanceCreature(string creatureId)
		{
			var creature = Me.Creature(creatureId);
			if (!creature.improvable || creature.level >= Me.level * Rules.Config(game).monsterLevelPerUserLevel)
			{
				throw new ServiceError("MAX_LEVEL");
			}
			Me.PayCandies(creature.candyType, creature.improveCandiesCost);
			Me.PayDust(creature.improveDustCost);
			creature.level++;
			Rules.Refresh(creature);
			var loot = Rules.Loot();
			Rules.Exp(game, Me, 100, loot);
			return new FUserCreatureUpdate { creature = creature, avaUpdate = Rules.AvaUpdate(game, Me), loot = loot, levelUpLoot = Rules.Loot() };
		}

		public FUserCreatureUpdate EvolveCreature(string creatureId, CreatureType evolution)
		{
			var creature = Me.Creature(creatureId);
			int cost;
			if (!creature.possibleEvolutions.TryGetValue(evolution, out cost))
			{
				throw new ServiceError("CANNOT_EVOLVE");
			}
			Me.PayCandies(creature.candyType, cost);
			creature.name = evolution;
			Rules.Refresh(creature);
			creature.hp = creature.totalHp;
			int caught;
			Me.caught.TryGetValue(evolution, out caught);
			Me.caught[evolution] = caught + 1;
			var loot = Rules.Loot();
			Rules.Exp(game, Me, 500, loot);
			return new FUserCreatureUpdate { creature = creature, avaUpdate = Rules.AvaUpdate(game, Me), loot = loot, levelUpLoot = Rules.Loot(), creadex = caught == 0 ? Rules.Creadex(Me) : null };
		}

		/// <summary>Switches attacker and defender specialization; needs the artifact worn (null otherwise).</summary>
		public FUserCreature ChangeCreatureSpecialization(string creatureId)
		{
			var creature = Me.Creature(creatureId);
			if (!Me.worn.Contains(ArtifactName.ARTIFACT_CHANGE_SPECIALIZATION_1))
			{
				return null;
			}
			creature.isAttacker = !creature.isAttacker;
			return creature;
		}

		/// <summary>Swaps the main (or else the charged) skill for the other one; needs full library points (null otherwise).</summary>
		public FUserCreature RemasterCreature(string creatureId, bool mainSkill)
		{
			var creature = Me.Creature(creatureId);
			int libraries = game.places.Values.Count(p => p.defenders.Any(d => d.Key == Me && d.Value.isLibraryDefender));
			if (new PlayerService { game = game, session = session }.LibraryPoints(libraries) < 3600)
			{
				return null;
			}
			Me.remasterFrom = Now;
			string element = creature.elementType.ToString();
			if (mainSkill)
			{
				creature.mainSkill = creature.mainSkill == "TACKLE" ? element + "_BITE" : "TACKLE";
			}
			else
			{
				creature.chargedSkill = creature.chargedSkill == "STRUGGLE" ? element + "_BLAST" : "STRUGGLE";
			}
			Rules.Refresh(creature);
			return creature;
		}
	}

	/// <summary>
	/// Catching: the chance of a throw is the ball's chance for the creature (better balls, lower
	/// levels and the catch berry help) times 0.5 + throw quality, a good spin adding a fifth; a
	/// missed ball (quality -1) never catches. After each failed throw the creature may run away.
	/// </summary>
	internal class GamePlayService : Handlers
	{
		private static readonly ItemType[] Balls = { ItemType.MAGIC_BALL_SIMPLE, ItemType.MAGIC_BALL_NORMAL, ItemType.MAGIC_BALL_GOOD };

		private float Chance(ItemType ball, Catching catching)
		{
			float chance = (0.35f + 0.2f * Array.IndexOf(Balls, ball)) * (1.2f - catching.wild.level / 40f);
			if (catching.food == ItemType.FOOD_CATCH_CHANCE && catching.foodUntil > Now)
			{
				chance += 0.15f;
			}
			return Math.Max(0.05f, Math.Min(0.95f, chance));
		}

		private FCatchingConfig Config(Catching catching)
		{
			return new FCatchingConfig
			{
				scale = 1, height = 0, distance = 6, startCamPosHeight = 1.5f, startCamPosDistance = 0, endCamPosHeight = 1.2f, endCamPosDistance = 1, lookAtHeight = 0.8f,
				scaleCollider = 1, offsetDistance = 0, offsetHeight = 0, flyTime = 0.8f, maxHeight = 2.5f, catchChances = Balls.ToDictionary(b => b, b => Chance(b, catching))
			};
		}

		private FCatchingCreature View(Catching catching)
		{
			var creature = Rules.NewCreature(new Account { userId = "wild" }, catching.wild.name, catching.wild.level);
			var items = Balls.ToDictionary(b => b, b => Me.Count(b));
			for (var food = ItemType.FOOD_CATCH_CHANCE; food <= ItemType.FOOD_MORE_CANDIES; food++)
			{
				if (Me.Count(food) > 0)
				{
					items[food] = Me.Count(food);
				}
			}
			bool fed = catching.foodUntil > Now;
			return new FCatchingCreature
			{
				id = catching.wild.id, name = creature.name, cp = creature.cp, candyType = creature.candyType, catching = Config(catching), items = items,
				isCreatureStorageFull = Me.creatures.Count >= Me.storageSize, feedFoodType = fed ? catching.food : null, feedLeftTime = fed ? catching.foodUntil - Now : 0
			};
		}

		private Catching Current(string creatureId)
		{
			if (session.catching == null || session.catching.wild.id != creatureId)
			{
				throw new ServiceError("CREATURE_NOT_FOUND");
			}
			return session.catching;
		}

		/// <summary>Null when the creature is gone (caught, fled, expired or out of reach).</summary>
		public FCatchingCreature StartCatchingCreature(FCreatureRequest request)
		{
			if (session.catching == null || session.catching.wild.id != request.id || request.veryFirst)
			{
				var wild = Me.position == null ? null : Map.Wilds(game, Me, Me.position).Find(w => w.id == request.id && Map.Near(w, Me.position));
				session.catching = wild == null ? null : new Catching { wild = wild };
			}
			return session.catching == null ? null : View(session.catching);
		}

		public FCatchCreatureResult TryCatchCreature(string creatureId, ItemType ball, float quality, bool spin)
		{
			var a = Me;
			var catching = Current(creatureId);
			if (a.creatures.Count >= a.storageSize)
			{
				throw new ServiceError("CREATURE_STORAGE_FULL");
			}
			a.Take(ball, 1);
			catching.throws++;
			float chance = Chance(ball, catching);
			var result = new FCatchCreatureResult { ballType = ball, catchChance = chance, catching = Config(catching) };
			if (quality < 0)
			{
				return result;
			}
			bool fed = catching.foodUntil > Now;
			result.caught = game.random.NextDouble() < chance * (0.5f + Math.Min(1, quality)) * (spin ? 1.2f : 1);
			if (result.caught)
			{
				var creature = Rules.NewCreature(a, catching.wild.name, catching.wild.level);
				bool first = Rules.Register(a, creature) != null;
				var loot = Rules.Loot();
				Rules.Candy(a, creature.candyType, fed && catching.food == ItemType.FOOD_MORE_CANDIES ? 5 : 3, false, loot);
				Rules.Dust(a, fed && catching.food == ItemType.FOOD_MORE_DUST ? 200 : 100, loot);
				Rules.Exp(game, a, first ? 600 : 100, loot);
				Rules.Journal(game, a, EventLogType.CREATURE_CAUGHT, null, LogDetailsType.CREATURE_NAME, creature.name, LogDetailsType.CREATURE_CP, creature.cp);
				var items = new List<FBaseItemUpdate> { loot };
				Rules.Progress(game, a, QuestType.CAPTURE_WILD_MONSTER, creature.elementType, items);
				if (a.dungeonId != null)
				{
					Rules.Progress(game, a, QuestType.CAPTURE_ALL_IN_DUNGEON, null, items);
				}
				a.pending.AddRange(items);
			}
			else
			{
				result.runAway = !(fed && catching.food == ItemType.FOOD_CALM_DOWN) && game.random.NextDouble() < 0.05 * catching.throws;
			}
			if (result.caught || result.runAway)
			{
				a.done.Add(catching.wild.id);
				session.catching = null;
			}
			return result;
		}

		public FCatchingCreature FeedCreature(string creatureId, ItemType food, float? quality)
		{
			var catching = Current(creatureId);
			if (catching.foodUntil > Now)
			{
				throw new ServiceError("CREATURE_FED_ALREADY");
			}
			Me.Take(food, 1);
			catching.food = food;
			catching.foodUntil = Now + 5 * 60 * 1000;
			return View(catching);
		}

		public object StopCatchingCreature(string creatureId)
		{
			session.catching = null;
			return null;
		}
	}

	internal class EncounterService : Handlers
	{
		private Encounter Current()
		{
			if (session.encounter == null || Me.done.Contains(session.encounter.id))
			{
				throw new ServiceError("ENCOUNTER_CREATURE_RAN_AWAY");
			}
			return session.encounter;
		}

		public FEncounterUpdate StartEncounter(FStartEncounterRequest request)
		{
			var encounter = Current();
			if (encounter.id != request.defenderId)
			{
				throw new ServiceError("ENCOUNTER_CREATURE_RAN_AWAY");
			}
			encounter.attacker = BattleService.Attackers(Me, new List<string> { request.attackerId })[0];
			return new FEncounterUpdate { attacker = Rules.Fighter(encounter.attacker, true), defender = Rules.Fighter(encounter.defender, false) };
		}

		public object GiveUpEncounter()
		{
			var encounter = Current();
			Me.done.Add(encounter.id);
			Rules.Journal(game, Me, EventLogType.ENCOUNTER_LOOSE, null, LogDetailsType.CREATURE_NAME, encounter.defender.name);
			session.encounter = null;
			return null;
		}

		/// <summary>Won when the damage reported takes the defender's hp, unless the player left.</summary>
		public FEncounterBattleResult UpdateEncounterDetails(FFightRequest request)
		{
			var encounter = Current();
			if (encounter.attacker == null)
			{
				throw new ServiceError("ENCOUNTER_CREATURE_RAN_AWAY");
			}
			BattleService.Apply(request, new List<FUserCreature> { encounter.attacker }, new List<FUserCreature> { encounter.defender });
			bool victory = !request.leaveBattle && encounter.defender.hp <= 0;
			var loot = Rules.Loot();
			if (victory)
			{
				Rules.Candy(Me, encounter.defender.candyType, 5, false, loot);
				Rules.Dust(Me, 300, loot);
				Rules.Exp(game, Me, 300, loot);
			}
			Rules.Journal(game, Me, victory ? EventLogType.ENCOUNTER_VICTORY : EventLogType.ENCOUNTER_LOOSE, victory ? loot : null, LogDetailsType.CREATURE_NAME, encounter.defender.name);
			Me.done.Add(encounter.id);
			session.encounter = null;
			return new FEncounterBattleResult { victory = victory, loot = loot, resultScreenDelay = 1 };
		}
	}

	/// <summary>
	/// Battles take the damage the client reports for each round: a fight is won when every
	/// defender is out of hp and the player did not leave.
	/// </summary>
	internal class BattleService : Handlers
	{
		internal static List<FUserCreature> Attackers(Account a, List<string> ids)
		{
			var attackers = (ids ?? new List<string>()).Where(id => id != null).Select(a.Creature).ToList();
			if (attackers.Count == 0 || attackers.Count > 6 || attackers.Any(c => c.hp <= 0 || c.isArenaDefender))
			{
				throw new ServiceError("CREATURE_CANNOT_FIGHT");
			}
			return attackers;
		}

		internal static void Apply(FFightRequest request, List<FUserCreature> attackers, List<FUserCreature> defenders)
		{
			foreach (var item in request.items ?? new List<FFightItem>())
			{
				foreach (var c in attackers.Where(c => c.id == item.attackerId))
				{
					c.hp = Math.Max(0, c.hp - item.attackerDamageReceived);
				}
				foreach (var c in defenders.Where(c => c.id == item.defenderId))
				{
					c.hp = Math.Max(0, c.hp - item.defenderDamageReceived);
				}
			}
			foreach (var c in attackers.Concat(defenders))
			{
				c.hp = (float) Math.Round(c.hp, 2);
			}
		}

		/// <summary>At most six, the strongest first.</summary>
		private static FUserCreaturesList Possible(Account a)
		{
			return new FUserCreaturesList { userCreatures = a.creatures.Where(c => c.hp > 0 && !c.isArenaDefender).OrderByDescending(c => c.cp).Take(6).ToList() };
		}

		public FUserCreaturesList GetPossibleArenaAttackers()
		{
			return Possible(Me);
		}

		public FUserCreaturesList GetPossibleWizardAttackers()
		{
			return Possible(Me);
		}

		/// <summary>Any arena with defenders and no protection; at an arena of the player's alliance the fight is training, protected or not.</summary>
		public FFightUpdate AttackArena(FAttackArenaRequest request)
		{
			var a = Me;
			var site = MapService.Site(game, request.buildingRequest, BuildingType.ARENA, BuildingType.LIBRARY);
			var place = game.Place(site);
			a.position = request.coords ?? a.position;
			Rules.CheckNear(game, a, null, site.coords);
			if (a.alliance == null || place.defenders.Count == 0 || (place.protectedUntil > Now && place.owner != a.alliance))
			{
				throw new ServiceError("CANNOT_ATTACK");
			}
			var attackers = Attackers(a, request.selectedCreatures);
			var defenders = place.defenders.Select(d => Rules.Copy(d.Value)).ToList();
			session.fight = new Fight { arenaId = site.id, attackers = attackers, defenders = defenders, defenderNickname = place.defenders[0].Key.nickname };
			place.battleUntil = Now + (long) (Rules.Config(game).timeLimitPerDefender * defenders.Count * 1000);
			return new FFightUpdate
			{
				attackers = attackers.Select(c => Rules.Fighter(c, true)).ToList(), defenders = defenders.Select(c => Rules.Fighter(c, false)).ToList(),
				defenderNickname = session.fight.defenderNickname, dodgeChance = 0.3f
			};
		}

		/// <summary>
		/// Beating every defender of another alliance's arena frees it (its holders lose their
		/// creatures' hp); training at an ally's arena raises its prestige, more for each defender
		/// beaten that was stronger than the creature fighting it, and more for beating all (a freed arena keeps
		/// none, whatever the bonus). Experience
		/// and dust come per defender beaten.
		/// </summary>
		public FArenaBattleResult UpdateArenaBattle(FBuildingRequest arena, FFightRequest request)
		{
			var a = Me;
			var fight = session.fight;
			if (fight == null || arena == null || fight.arenaId != arena.id)
			{
				throw new ServiceError("NO_BATTLE");
			}
			session.fight = null;
			var site = Map.Find(game, fight.arenaId);
			var place = game.Place(site);
			place.battleUntil = 0;
			Apply(request, fight.attackers, fight.defenders);
			int defeated = fight.defenders.Count(d => d.hp <= 0);
			bool victory = !request.leaveBattle && defeated == fight.defenders.Count;
			bool ally = place.owner == a.alliance;
			var loot = Rules.Loot();
			Rules.Exp(game, a, 100 * defeated + 50, loot);
			Rules.Dust(a, 50 * defeated, loot);
			var items = request.items ?? new List<FFightItem>();
			int stronger = ally ? 100 * fight.defenders.Count(d => d.hp <= 0 && items.Any(i => i.defenderId == d.id && fight.attackers.Any(c => c.id == i.attackerId && c.cp < d.cp))) : 0;
			int all = victory ? 100 : 0;
			int prestigeChange = ally ? 50 * defeated + stronger + all : victory ? -place.prestige : 0;
			var quest = new List<FBaseItemUpdate>();
			for (int k = 0; k < defeated && !ally; k++)
			{
				Rules.Progress(game, a, QuestType.WIN_ARENA_MONSTER, null, quest);
			}
			if (victory && !ally)
			{
				foreach (var defender in place.defenders)
				{
					defender.Value.isArenaDefender = defender.Value.isLibraryDefender = false;
					defender.Value.hp = 0;
					Rules.Journal(game, defender.Key, site.type == BuildingType.ARENA ? EventLogType.ARENA_LOST_CONTROL : EventLogType.LIBRARY_LIST_CONTROL, null,
						LogDetailsType.CREATURE_NAME, defender.Value.name, LogDetailsType.BUILDING_NAME, Rules.CombinedName(site));
				}
				place.defenders.Clear();
				place.owner = null;
				game.Changed(site);
			}
			place.prestige += prestigeChange;
			a.pending.AddRange(quest);
			int[] thresholds = Rules.Config(game).arenaLevelsThreshold;
			int level = thresholds.Count(t => t <= place.prestige);
			return new FArenaBattleResult
			{
				victory = victory, combinedName = Rules.CombinedName(site), level = level, currentPrestige = place.prestige, nextLevelPrestige = level < thresholds.Length ? thresholds[level] : place.prestige,
				prestigeBonusKillStronger = stronger, prestigeBonusKillAll = all,
				prestigeChange = prestigeChange, userExpGained = loot.lootList.OfType<FLootItemExp>().Sum(e => e.qty), creaturesDefeated = defeated, allyArena = ally, loot = loot, resultScreenDelay = 2
			};
		}

		/// <summary>An empty arena or one of the player's alliance takes one creature of each player (a library one in all).</summary>
		public FUpdate AddDefenderToArena(FBuildingRequest arena, FClientRequest clientRequest, string creatureId)
		{
			var a = Me;
			var site = MapService.Site(game, arena, BuildingType.ARENA, BuildingType.LIBRARY);
			var place = game.Place(site);
			var details = MapService.ArenaDetails(game, a, site);
			if (!details.hasRemoteBuildingControlAction)
			{
				Rules.CheckNear(game, a, clientRequest.coordsWithAccuracy, site.coords);
			}
			if (details.capturableGeoPointsLimitReached)
			{
				throw new ServiceError(site.type == BuildingType.ARENA ? "CAPTURED_ARENAS_LIMIT_REACHED" : "CAPTURED_LIBRARIES_LIMIT_REACHED");
			}
			if (!details.canAddDefender)
			{
				throw new ServiceError("CANNOT_ADD_DEFENDER");
			}
			var creature = Attackers(a, new List<string> { creatureId })[0];
			creature.isArenaDefender = true;
			creature.isLibraryDefender = site.type == BuildingType.LIBRARY;
			if (place.defenders.Count == 0)
			{
				place.protectedUntil = Now + 60 * 1000;
			}
			place.defenders.Add(new KeyValuePair<Account, FUserCreature>(a, creature));
			place.owner = a.alliance;
			if (site.type == BuildingType.LIBRARY && a.remasterFrom == 0)
			{
				a.remasterFrom = Now;
			}
			game.Changed(site);
			var update = Update(MapService.ArenaDetails(game, a, site), Rules.Building(game, a, site));
			if (site.type == BuildingType.LIBRARY)
			{
				Rules.Progress(game, a, QuestType.CAPTURE_LIBRARY, null, update.items);
			}
			return update;
		}

		/// <summary>Five duels a day; each enhancement adds wizardEnhanceCount for battlesEnhancedLimitPrice coins.</summary>
		private FWizardBattleInfo Info()
		{
			long day = Now / (24 * 60 * 60 * 1000);
			if (Me.wizardDay != day)
			{
				Me.wizardDay = day;
				Me.wizardUsed = 0;
				Me.wizardLimit = 5;
			}
			return new FWizardBattleInfo { limit = Me.wizardLimit, used = Me.wizardUsed, timeToRefresh = ((day + 1) * 24 * 60 * 60 * 1000 - Now) / 1000, enhanced = Me.wizardLimit > 5 };
		}

		public FWizardBattleInfo GetWizardBattleInfo()
		{
			return Info();
		}

		public FWizardBattleInfo EnhanceWizardLimit()
		{
			var config = Rules.Config(game);
			Info();
			Me.Pay(config.battlesEnhancedLimitPrice);
			Me.wizardLimit += config.wizardEnhanceCount;
			Rules.Journal(game, Me, EventLogType.WIZARD_BATTLE_LIMIT_ENHANCED, null, LogDetailsType.COINS, config.battlesEnhancedLimitPrice);
			return Info();
		}

		/// <summary>The opponent: a wizard with three creatures about as strong as the chosen ones.</summary>
		public FFightUpdate FindWizardBattle(List<string> attackerIds)
		{
			var info = Info();
			if (info.used >= info.limit)
			{
				throw new ServiceError("WIZARD_BATTLE_LIMIT");
			}
			var attackers = Attackers(Me, attackerIds);
			Me.wizardUsed++;
			var wizard = new Account { userId = "wizard", nickname = "Wizard" + game.random.Next(1000) };
			int level = (int) attackers.Average(c => c.level);
			var defenders = Enumerable.Range(0, 3).Select(k => Rules.NewCreature(wizard, Rules.Spawn(game.random, false), Math.Max(1, level - 2 + game.random.Next(5)))).ToList();
			session.fight = new Fight { attackers = attackers, defenders = defenders, defenderNickname = wizard.nickname };
			return new FFightUpdate
			{
				attackers = attackers.Select(c => Rules.Fighter(c, true)).ToList(), defenders = defenders.Select(c => Rules.Fighter(c, false)).ToList(),
				defenderNickname = wizard.nickname, dodgeChance = 0.3f
			};
		}

		public object StartedWizardBattle()
		{
			return null;
		}

		/// <summary>Won when every opponent's creature is out of hp and the player did not leave.</summary>
		public FWizardBattleResult UpdateWizardBattle(FFightRequest request)
		{
			var fight = session.fight;
			if (fight == null)
			{
				throw new ServiceError("NO_BATTLE");
			}
			session.fight = null;
			Apply(request, fight.attackers, fight.defenders);
			bool victory = !request.leaveBattle && fight.defenders.All(d => d.hp <= 0);
			var loot = Rules.Loot();
			var candies = victory ? fight.defenders.Select(d => d.candyType).ToList() : new List<CreatureType>();
			foreach (var candy in candies)
			{
				Rules.Candy(Me, candy, 3, false, loot);
			}
			Rules.Dust(Me, victory ? 300 : 50, loot);
			Rules.Exp(game, Me, victory ? 300 : 50, loot);
			return new FWizardBattleResult
			{
				victory = victory, loot = loot, levelUpLoot = Rules.Loot(), attackerTypes = fight.attackers.Select(c => c.name).ToList(),
				attackerHps = fight.attackers.Select(c => c.hp / c.totalHp).ToList(), candies = candies, resultScreenDelay = 1
			};
		}
	}
}
