// Stand-in for the game's server: the map around a position, generated from the coordinates alone.
using System;
using System.Collections.Generic;
using ElriVex.Command;
using Gen;

namespace GameServer
{
	internal class Site
	{
		public string id;
		public BuildingType type;
		public GeoCoords coords;
		public string dungeonId;
		public int seed;
		public long expires;
	}

	internal class Wild
	{
		public string id;
		public CreatureType name;
		public GeoCoords coords;
		public int level;
		public long until;
		public string buildingId;
		public string incenseUserId;
	}

	/// <summary>
	/// The world is cut into the client's zoom-16 tiles ("x/y"). Each tile holds a 4x4 grid of
	/// buildings with one arena, library, obelisk, roost, altar, portal and elemental tower and
	/// stops in the other slots, so every kind stands a few hundred metres from any point. Wild
	/// creatures change every 10 minutes and chests every day. A portal leads into a dungeon around
	/// it, whose id is "D" + the portal's id.
	/// </summary>
	internal static class Map
	{
		private const int N = 1 << 16;
		public const long WildPeriod = 10 * 60 * 1000;
		private const long ChestPeriod = 24 * 60 * 60 * 1000;
		private const double WildRadius = 200;
		private const double RadarRadius = 400;

		private static readonly BuildingType[] Kinds =
		{
			BuildingType.ARENA, BuildingType.LIBRARY, BuildingType.OBELISK, BuildingType.ROOST, BuildingType.ALTAR, BuildingType.PORTAL, BuildingType.ELEMENTAL_FIRE,
			BuildingType.STOP, BuildingType.STOP, BuildingType.STOP, BuildingType.STOP, BuildingType.STOP, BuildingType.STOP, BuildingType.STOP, BuildingType.STOP, BuildingType.STOP
		};

		private static readonly BuildingType[] Elementals = { BuildingType.ELEMENTAL_FIRE, BuildingType.ELEMENTAL_WATER, BuildingType.ELEMENTAL_WIND, BuildingType.ELEMENTAL_EARTH };

		public static int TileX(double longitude)
		{
			return (int) Math.Floor((longitude + 180) / 360 * N);
		}

		public static int TileY(double latitude)
		{
			double rad = latitude * Math.PI / 180;
			return (int) Math.Floor((1 - Math.Log(Math.Tan(rad) + 1 / Math.Cos(rad)) / Math.PI) / 2 * N);
		}

		private static GeoCoords At(double x, double y)
		{
			return new GeoCoords { longitude = x / N * 360 - 180, latitude = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / N))) * 180 / Math.PI };
		}

		/// <summary>The tile as GeoCoords.toTile names it.</summary>
		public static string Tile(GeoCoords coords)
		{
			return TileX(coords.longitude) + "/" + TileY(coords.latitude);
		}

		public static string TileKey(GeoCoords coords, string dungeonId)
		{
			return Tile(coords) + "@" + dungeonId;
		}

		public static double Distance(GeoCoords a, GeoCoords b)
		{
			double lat1 = a.latitude * Math.PI / 180, lat2 = b.latitude * Math.PI / 180;
			double dLat = lat2 - lat1, dLon = (b.longitude - a.longitude) * Math.PI / 180;
			double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			return 2 * 6371000 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
		}

		public static GeoCoords Offset(GeoCoords from, double north, double east)
		{
			return new GeoCoords
			{
				latitude = from.latitude + north / 111320,
				longitude = from.longitude + east / (111320 * Math.Cos(from.latitude * Math.PI / 180))
			};
		}

		public static int Hash(params long[] values)
		{
			unchecked
			{
				long hash = 1469598103934665603;
				foreach (long value in values)
				{
					hash = (hash ^ value) * 1099511628211;
					hash ^= hash >> 29;
				}
				return (int) (hash & 0x7fffffff);
			}
		}

		public static List<Site> Sites(int x, int y)
		{
			var random = new Random(Hash(x, y));
			var kinds = (BuildingType[]) Kinds.Clone();
			kinds[6] = Elementals[random.Next(Elementals.Length)];
			for (int i = kinds.Length - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				var kind = kinds[i];
				kinds[i] = kinds[j];
				kinds[j] = kind;
			}
			var sites = new List<Site>();
			for (int k = 0; k < kinds.Length; k++)
			{
				double fx = (k % 4 + 0.2 + 0.6 * random.NextDouble()) / 4, fy = (k / 4 + 0.2 + 0.6 * random.NextDouble()) / 4;
				sites.Add(new Site { id = x + "." + y + "." + k, type = kinds[k], coords = At(x + fx, y + fy), seed = Hash(x, y, k) });
			}
			return sites;
		}

		/// <summary>The exit portal in the middle, then stops, a roost and a tower around it.</summary>
		public static List<Site> DungeonSites(Site portal)
		{
			string dungeonId = "D" + portal.id;
			BuildingType[] kinds = { BuildingType.PORTAL, BuildingType.DUNGEON_STOP, BuildingType.DUNGEON_STOP, BuildingType.ROOST, BuildingType.DUNGEON_STOP, BuildingType.ELEMENTAL_DUNGEON };
			var sites = new List<Site>();
			for (int j = 0; j < kinds.Length; j++)
			{
				double angle = j * Math.PI * 2 / 5, distance = j == 0 ? 0 : 60;
				sites.Add(new Site
				{
					id = dungeonId + "." + j, type = kinds[j], dungeonId = dungeonId, seed = Hash(portal.seed, j),
					coords = Offset(portal.coords, distance * Math.Cos(angle), distance * Math.Sin(angle))
				});
			}
			return sites;
		}

		public static FDungeonUpdate Dungeon(Game game, string dungeonId)
		{
			var portal = Find(game, dungeonId.Substring(1));
			return new FDungeonUpdate { type = (DungeonShapeType) (portal.seed % 3), rotation = portal.seed % 628 / 100f, size = 1, coords = portal.coords };
		}

		/// <summary>A building by id ("x.y.k", "D" + portal id + ".j" or a placed one), or null.</summary>
		public static Site Find(Game game, string id)
		{
			Site site = null;
			if (id == null || game.placed.TryGetValue(id, out site))
			{
				return site;
			}
			int x, y, k;
			if (id.StartsWith("D"))
			{
				int dot = id.LastIndexOf('.');
				var portal = dot > 0 ? Find(game, id.Substring(1, dot - 1)) : null;
				return portal != null && portal.type == BuildingType.PORTAL && portal.dungeonId == null && int.TryParse(id.Substring(dot + 1), out k) && k >= 0 && k < 6
					? DungeonSites(portal)[k] : null;
			}
			string[] parts = id.Split('.');
			return parts.Length == 3 && int.TryParse(parts[0], out x) && int.TryParse(parts[1], out y) && int.TryParse(parts[2], out k) && k >= 0 && k < Kinds.Length
				? Sites(x, y)[k] : null;
		}

		/// <summary>The buildings of the 3x3 tiles around the position (whole tiles), or of the dungeon.</summary>
		public static List<Site> Around(Game game, GeoCoords position, string dungeonId)
		{
			var sites = new List<Site>();
			int x0 = TileX(position.longitude), y0 = TileY(position.latitude);
			if (dungeonId != null)
			{
				sites.AddRange(DungeonSites(Find(game, dungeonId.Substring(1))));
			}
			else
			{
				for (int x = x0 - 1; x <= x0 + 1; x++)
				{
					for (int y = y0 - 1; y <= y0 + 1; y++)
					{
						sites.AddRange(Sites(x, y));
					}
				}
			}
			long now = game.Now;
			foreach (var site in game.placed.Values)
			{
				if (site.dungeonId == dungeonId && (site.expires == 0 || site.expires > now)
				    && (dungeonId != null || Math.Abs(TileX(site.coords.longitude) - x0) <= 1 && Math.Abs(TileY(site.coords.latitude) - y0) <= 1))
				{
					sites.Add(site);
				}
			}
			return sites;
		}

		/// <summary>
		/// Wild creatures near the position (the first list) and on the radar (the second): eight
		/// per tile, one at each lured stop, one by the player's incense, dungeon creatures inside.
		/// </summary>
		public static List<Wild> Wilds(Game game, Account account, GeoCoords position)
		{
			long now = game.Now, epoch = now / WildPeriod, until = (epoch + 1) * WildPeriod;
			var wilds = new List<Wild>();
			if (account.dungeonId != null)
			{
				var center = Find(game, account.dungeonId.Substring(1));
				var random = new Random(Hash(center.seed, epoch));
				for (int k = 0; k < 4; k++)
				{
					wilds.Add(new Wild
					{
						id = "w" + account.dungeonId + "." + epoch + "." + k, name = Rules.Spawn(random, true), level = 1 + random.Next(20), until = until,
						coords = Offset(center.coords, random.Next(-80, 80), random.Next(-80, 80))
					});
				}
			}
			else
			{
				int x0 = TileX(position.longitude), y0 = TileY(position.latitude);
				for (int x = x0 - 1; x <= x0 + 1; x++)
				{
					for (int y = y0 - 1; y <= y0 + 1; y++)
					{
						var random = new Random(Hash(x, y, epoch));
						for (int k = 0; k < 8; k++)
						{
							wilds.Add(new Wild
							{
								id = "w" + x + "." + y + "." + epoch + "." + k, name = Rules.Spawn(random, false), level = 1 + random.Next(20), until = until,
								coords = At(x + random.NextDouble(), y + random.NextDouble())
							});
						}
					}
				}
				foreach (var site in Around(game, position, null))
				{
					Place place;
					if (game.places.TryGetValue(site.id, out place) && place.lureUntil > now)
					{
						long lure = now / (5 * 60 * 1000);
						wilds.Add(new Wild
						{
							id = "l" + site.id + "." + lure, name = Rules.Spawn(new Random(Hash(site.seed, lure)), false), level = 10, until = place.lureUntil,
							coords = Offset(site.coords, 8, 8), buildingId = site.id
						});
					}
				}
				if (account.ActiveBuff(BuffType.INCENCE, now) != null)
				{
					long minute = now / 60000;
					wilds.Add(new Wild
					{
						id = "i" + account.userId + "." + minute, name = Rules.Spawn(new Random(Hash(minute, account.userId.GetHashCode())), false), level = 10,
						until = (minute + 5) * 60000, coords = Offset(position, 15, -10), incenseUserId = account.userId
					});
				}
			}
			wilds.RemoveAll(w => account.done.Contains(w.id) || Distance(w.coords, position) > RadarRadius);
			return wilds;
		}

		public static bool Near(Wild wild, GeoCoords position)
		{
			return Distance(wild.coords, position) <= WildRadius;
		}

		/// <summary>Two chests a day in each tile around the position, less those opened.</summary>
		public static List<FChest> Chests(Game game, Account account, GeoCoords position)
		{
			var chests = new List<FChest>();
			if (account.dungeonId != null)
			{
				return chests;
			}
			long day = game.Now / ChestPeriod;
			int x0 = TileX(position.longitude), y0 = TileY(position.latitude);
			for (int x = x0 - 1; x <= x0 + 1; x++)
			{
				for (int y = y0 - 1; y <= y0 + 1; y++)
				{
					var random = new Random(Hash(x, y, day, 7));
					for (int k = 0; k < 2; k++)
					{
						var chest = new FChest { id = "c" + x + "." + y + "." + day + "." + k, coords = At(x + random.NextDouble(), y + random.NextDouble()) };
						if (!account.done.Contains(chest.id) && Distance(chest.coords, position) <= WildRadius)
						{
							chests.Add(chest);
						}
					}
				}
			}
			return chests;
		}
	}
}
