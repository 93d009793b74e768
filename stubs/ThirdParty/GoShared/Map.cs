// Stand-in for GO Map's map parts: location event, camera orbit, vector extensions, tile cache and the project's tile client (no tiles are drawn).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace GoShared
{
	[Serializable]
	public class GOLocationEvent : UnityEvent<Coordinates> { }

	/// <summary>The camera orbit around the avatar: while enabled, the object it is on (the camera) stays above and behind
	/// the target, looking at it; UpdateOrbit has nothing more to move.</summary>
	public class GOOrbit : MonoBehaviour
	{
		public bool orbitEnabled = true;
		public Transform target;

		public void UpdateOrbit(bool animated) { }

		private void LateUpdate()
		{
			if (!orbitEnabled || target == null) return;
			transform.position = target.position + new Vector3(0f, 150f, -150f);
			transform.LookAt(target);
		}
	}

	public static class VectorExtensions
	{
		public static Vector2 ToVector2xz(this Vector3 v) { return new Vector2(v.x, v.z); }
		public static Vector3 ToVector3xz(this Vector2 v, float y = 0) { return new Vector3(v.x, y, v.y); }
	}
}

namespace GoMap
{
	public static class GOMap
	{
		/// <summary>The stand-in keeps no tile cache.</summary>
		public static void ClearCache() { }
	}
}

namespace Assets.Core.Map_Builders
{
	using GoShared;

	/// <summary>
	/// Once an origin is set (Coordinates.setStartLocation), "loads" the tiles within distanceToLoadTiles of it, one per
	/// frame, raising OnTilesLoaded(loaded, total) after each; the map is loaded when loaded == total. A new origin reloads.
	/// </summary>
	public class GOMapClient : MonoBehaviour
	{
		public float distanceToLoadTiles, distanceToUnloadTiles;
		public event Action<int, int> OnTilesLoaded;

		private Coordinates _origin;
		private int _loaded, _total;

		private void Update()
		{
			var origin = Coordinates.startLocation;
			if (origin == null) return;
			if (origin != _origin)
			{
				_origin = origin;
				int zoom = Tile.calcZoom((int)origin.tileCoordinates(15).y) + 1;
				double tileMeters = 40075016.686 * Math.Cos(origin.latitude * Math.PI / 180) / Math.Pow(2, zoom);
				int side = 2 * (int)Math.Ceiling(distanceToLoadTiles / tileMeters) + 1;
				_loaded = 0;
				_total = side * side;
			}
			if (_loaded == _total) return;
			_loaded++;
			OnTilesLoaded?.Invoke(_loaded, _total);
		}
	}
}
