// Stand-in for the game's server: the state it keeps in memory (sessions, accounts, changed map objects).
using System;
using System.Collections.Generic;
using ElriVex.Command;
using Gen;

namespace GameServer
{
	/// <summary>A failure the client handles: answered as HTTP 4xx with an FServiceError body.</summary>
	internal class ServiceError : Exception
	{
		public readonly int status;
		public readonly string cause;
		public readonly object[] args;

		public ServiceError(string cause, params object[] args) : this(400, cause, args)
		{
		}

		/// <summary>A null cause answers the status with an empty body.</summary>
		public ServiceError(int status, string cause, params object[] args) : base(cause)
		{
			this.status = status;
			this.cause = cause;
			this.args = args;
		}
	}

	internal class Session
	{
		public string id;
		/// <summary>The identity FindAccount bound; SignUp registers it, Link adds it.</summary>
		public AuthData identity;
		/// <summary>The account that entered the game with this session.</summary>
		public Account account;
		/// <summary>The wild creature being caught, the encounter and the fight in progress.</summary>
		public Catching catching;
		public Encounter encounter;
		public Fight fight;
	}

	internal class Catching
	{
		public Wild wild;
		public ItemType? food;
		public long foodUntil;
		public int throws;
	}

	internal class Encounter
	{
		public string id;
		public FUserCreature attacker;
		public FUserCreature defender;
	}

	internal class Fight
	{
		public string arenaId;
		public List<FUserCreature> attackers;
		public List<FUserCreature> defenders;
		public string defenderNickname;
	}

	internal class Buff
	{
		public BuffType type;
		public long from;
		public long until;
	}

	internal class Account
	{
		public string userId;
		public string nickname;
		public int avatar;
		public AllianceType? alliance;
		public bool allianceSeen;
		public int licence;
		public bool banned;
		public Session session;
		public long registerDate;
		public int level = 1;
		public int exp;
		public int coins = 100;
		public int dust = 500;
		public int bagSize = 350;
		public int storageSize = 250;
		public readonly Dictionary<CreatureType, int> candies = new Dictionary<CreatureType, int>();
		public readonly Dictionary<ItemType, int> bag = new Dictionary<ItemType, int>();
		public readonly List<FUserCreature> creatures = new List<FUserCreature>();
		public string buddyId;
		public float buddyWalked;
		public int buddyCandies;
		public readonly List<FEgg> eggs = new List<FEgg>();
		public readonly List<FIncubator> incubators = new List<FIncubator>();
		/// <summary>Roost egg id to the time it was put in; incubator id to the hatched egg not yet opened.</summary>
		public readonly Dictionary<string, long> roostStarts = new Dictionary<string, long>();
		public readonly Dictionary<string, FEgg> hatched = new Dictionary<string, FEgg>();
		public readonly List<ArtifactName> artifacts = new List<ArtifactName>();
		public readonly List<ArtifactName> worn = new List<ArtifactName>();
		public readonly List<RecipeType> recipes = new List<RecipeType>();
		public readonly List<Buff> buffs = new List<Buff>();
		public GeoCoords position;
		public GeoCoords superVisionCenter;
		public float walked;
		public int logRecords;
		public string dungeonId;
		public int scoutCharges = 3;
		public long slugUntil;
		public GeoCoords altarCoords;
		/// <summary>Building id to the time its use is possible again (stops, obelisk fragments).</summary>
		public readonly Dictionary<string, long> cooldowns = new Dictionary<string, long>();
		/// <summary>Ids of wild creatures caught or fled, chests opened and encounters fought.</summary>
		public readonly HashSet<string> done = new HashSet<string>();
		public readonly Dictionary<CreatureType, int> caught = new Dictionary<CreatureType, int>();
		public readonly HashSet<CreatureType> seen = new HashSet<CreatureType>();
		public FDailyQuest daily;
		public readonly Dictionary<int, sbyte[]> fragments = new Dictionary<int, sbyte[]>();
		public string treasureObelisk;
		public bool weeklyDone;
		public long weeklyUntil;
		public readonly List<FJournalRecord> journal = new List<FJournalRecord>();
		/// <summary>The client's settings as it last reported them (clientEvent.OptionChanged).</summary>
		public readonly Dictionary<string, string> options = new Dictionary<string, string>();
		/// <summary>What the next map update hands over (loot of a catch, quests completed by calls that answer no update).</summary>
		public readonly List<FBaseItemUpdate> pending = new List<FBaseItemUpdate>();
		public int wizardUsed;
		public int wizardLimit = 5;
		public long wizardDay;
		public long tributeAt;
		public long remasterFrom;
		public int nextId;

		public string NewId(string prefix)
		{
			return prefix + userId + "-" + ++nextId;
		}

		public FUserCreature Creature(string id)
		{
			var creature = creatures.Find(c => c.id == id);
			if (creature == null)
			{
				throw new ServiceError("CREATURE_NOT_FOUND");
			}
			return creature;
		}

		public int Count(ItemType type)
		{
			int count;
			return bag.TryGetValue(type, out count) ? count : 0;
		}

		public void Take(ItemType type, int count)
		{
			if (count <= 0 || Count(type) < count)
			{
				throw new ServiceError("NOT_ENOUGH_ITEMS", type.ToString());
			}
			bag[type] -= count;
			if (bag[type] == 0)
			{
				bag.Remove(type);
			}
		}

		public void Pay(int price)
		{
			if (coins < price)
			{
				throw new ServiceError("NOT_ENOUGH_COINS", price);
			}
			coins -= price;
		}

		public void PayDust(int price)
		{
			if (dust < price)
			{
				throw new ServiceError("NOT_ENOUGH_DUST", price);
			}
			dust -= price;
		}

		public void PayCandies(CreatureType type, int count)
		{
			int have;
			candies.TryGetValue(type, out have);
			if (have < count)
			{
				throw new ServiceError("NOT_ENOUGH_CANDIES", count);
			}
			candies[type] = have - count;
		}

		public Buff ActiveBuff(BuffType type, long now)
		{
			return buffs.Find(b => b.type == type && b.from <= now && now < b.until);
		}
	}

	/// <summary>What changed on a map object: arena holders, lures, personalization, altar runes.</summary>
	internal class Place
	{
		public AllianceType? owner;
		public readonly List<KeyValuePair<Account, FUserCreature>> defenders = new List<KeyValuePair<Account, FUserCreature>>();
		public long protectedUntil;
		public long battleUntil;
		public int prestige;
		public string lureBy;
		public long lureUntil;
		public PersonalizedStop? personalized;
		public long personalizedUntil;
		public string ownerId;
		public string ownerNickname;
		public bool shared;
		public string passwordHash;
		public RecipeType recipe;
		public readonly Dictionary<int, Account> runes = new Dictionary<int, Account>();
	}

	internal class Game
	{
		/// <summary>Milliseconds since the Unix epoch; tests may set a clock of their own.</summary>
		internal Func<long> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		internal Random random = new Random(12);
		/// <summary>Answers the next service calls with these status codes (and causes) instead, for the error paths.</summary>
		internal readonly Queue<ServiceError> faults = new Queue<ServiceError>();
		internal int licence = 1;
		internal readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
		internal readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		internal readonly Dictionary<string, Account> identities = new Dictionary<string, Account>();
		internal readonly Dictionary<string, Place> places = new Dictionary<string, Place>();
		/// <summary>Buildings players made (altars, cast portals), by id.</summary>
		internal readonly Dictionary<string, Site> placed = new Dictionary<string, Site>();
		/// <summary>Tile key to the last time one of its buildings changed for everybody.</summary>
		internal readonly Dictionary<string, long> tileChanged = new Dictionary<string, long>();
		internal readonly List<FNewsArticle> news = new List<FNewsArticle>
		{
			new FNewsArticle { id = "welcome", title = "Welcome", body = "The creatures are waiting for you outside." },
			new FNewsArticle { id = "altars", title = "Altars", body = "Put runes on an altar to cast a spell." }
		};

		public long Now
		{
			get { return Clock(); }
		}

		public Session NewSession()
		{
			var session = new Session { id = Guid.NewGuid().ToString("N") };
			sessions[session.id] = session;
			return session;
		}

		public static string Key(AuthData identity)
		{
			return identity.authType + ":" + identity.profileId;
		}

		public Account Find(AuthData identity)
		{
			Account account;
			return identity == null || identity.profileId == null || !identities.TryGetValue(Key(identity), out account) ? null : account;
		}

		public bool NicknameTaken(string nickname)
		{
			foreach (var account in accounts.Values)
			{
				if (string.Equals(account.nickname, nickname, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		public Place Place(Site site)
		{
			Place place;
			if (!places.TryGetValue(site.id, out place))
			{
				place = places[site.id] = Rules.NewPlace(this, site);
			}
			return place;
		}

		public void Changed(Site site)
		{
			tileChanged[Map.TileKey(site.coords, site.dungeonId)] = Now;
		}
	}
}
