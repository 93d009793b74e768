// Stand-in for GO Map's Coordinates and Tile: geographic points, Web-Mercator scene positions around the start location, slippy-map tiles.
using System;
using UnityEngine;

namespace GoShared
{
	public class Coordinates
	{
		private const double EarthRadius = 6378137d, MeanRadius = 6371008.8d;

		/// <summary>The map origin; scene positions are Web-Mercator meters from it (x east, z north, y altitude).</summary>
		internal static Coordinates startLocation;
		private static double originX, originY;

		public double latitude, longitude, altitude;
		public double? horizontalAccuracy;
		/// <summary>Seconds of the fix.</summary>
		public double timestampLastUpdate;

		/// <summary>updateTimestamp stamps the point with the current Unix time.</summary>
		public Coordinates(double latitude, double longitude, double altitude = 0, bool updateTimestamp = false, double? horizontalAccuracy = null, double timestamp = 0)
		{
			this.latitude = latitude;
			this.longitude = longitude;
			this.altitude = altitude;
			this.horizontalAccuracy = horizontalAccuracy;
			timestampLastUpdate = updateTimestamp ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000d : timestamp;
		}

		public static void setStartLocation(Coordinates origin)
		{
			startLocation = origin;
			originX = MercatorX(origin.longitude);
			originY = MercatorY(origin.latitude);
		}

		public void copyLocation(Coordinates other)
		{
			latitude = other.latitude;
			longitude = other.longitude;
			altitude = other.altitude;
			horizontalAccuracy = other.horizontalAccuracy;
			timestampLastUpdate = other.timestampLastUpdate;
		}

		public override bool Equals(object obj)
		{
			var c = obj as Coordinates;
			return c != null && c.latitude == latitude && c.longitude == longitude && c.altitude == altitude;
		}

		public override int GetHashCode() { return latitude.GetHashCode() ^ longitude.GetHashCode(); }

		public Vector3 convertCoordinateToVector() { return convertCoordinateToVector((float)altitude); }

		public Vector3 convertCoordinateToVector(float y)
		{
			return new Vector3((float)(MercatorX(longitude) - originX), y, (float)(MercatorY(latitude) - originY));
		}

		public Vector2 convertCoordinateToVector2D()
		{
			var v = convertCoordinateToVector(0);
			return new Vector2(v.x, v.z);
		}

		/// <summary>The point at a scene position (inverse of convertCoordinateToVector).</summary>
		public static Coordinates Of(Vector3 position)
		{
			double lon = (position.x + originX) / EarthRadius * 180d / Math.PI;
			double lat = (2 * Math.Atan(Math.Exp((position.z + originY) / EarthRadius)) - Math.PI / 2) * 180d / Math.PI;
			return new Coordinates(lat, lon, position.y);
		}

		/// <summary>Great-circle (haversine) distance.</summary>
		public double DistanceToInMeters(Coordinates other)
		{
			double dLat = Rad(other.latitude - latitude), dLon = Rad(other.longitude - longitude);
			double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Rad(latitude)) * Math.Cos(Rad(other.latitude)) * Math.Pow(Math.Sin(dLon / 2), 2);
			return 2 * MeanRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
		}

		/// <summary>Distance in the Web-Mercator plane (scene units).</summary>
		public double DistanceFromPoint(Coordinates other)
		{
			double dx = MercatorX(other.longitude) - MercatorX(longitude), dy = MercatorY(other.latitude) - MercatorY(latitude);
			return Math.Sqrt(dx * dx + dy * dy);
		}

		public static double DistanceBetweenInMeters(Vector3 a, Vector3 b) { return Of(a).DistanceToInMeters(Of(b)); }

		/// <summary>Slippy-map tile (x, y) holding this point at zoom z.</summary>
		public Vector2 tileCoordinates(int z)
		{
			double n = Math.Pow(2, z);
			double x = (longitude + 180d) / 360d * n;
			double y = (1 - MercatorY(latitude) / (EarthRadius * Math.PI)) / 2 * n;
			return new Vector2((float)Math.Floor(x), (float)Math.Floor(y));
		}

		public Coordinates tileCenter(int z)
		{
			var t = tileCoordinates(z);
			double n = Math.Pow(2, z);
			double lon = (t.x + 0.5) / n * 360d - 180d;
			double lat = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * (t.y + 0.5) / n))) * 180d / Math.PI;
			return new Coordinates(lat, lon, altitude);
		}

		private static double Rad(double deg) { return deg * Math.PI / 180d; }
		private static double MercatorX(double lon) { return EarthRadius * Rad(lon); }
		private static double MercatorY(double lat) { return EarthRadius * Math.Log(Math.Tan(Math.PI / 4 + Rad(lat) / 2)); }
	}

	public static class Tile
	{
		/// <summary>Zoom whose tiles keep about the ground size of zoom-15 tiles at the equator: one level less per halving of cos(latitude) of tile row y (at zoom 15).</summary>
		public static int calcZoom(int y)
		{
			double lat = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * (y + 0.5) / 32768d)));
			return 15 - (int)Math.Round(-Math.Log(Math.Cos(lat), 2));
		}
	}
}
