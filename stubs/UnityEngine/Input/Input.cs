// Stand-in for UnityEngine.Input: keys, mouse, touches, location and gyro, as the host sets them (see Host); per-frame states as in Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only these two keys exist here; Unity's KeyCode has many more.
	/// </summary>
	public enum KeyCode { None = 0, Escape = 27 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public struct LocationInfo
	{
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
		public float horizontalAccuracy { get; internal set; }
		public double timestamp { get; internal set; }
	}

	public class LocationService
	{
		internal LocationInfo data;
		public LocationInfo lastData { get { return data; } }
		/// <summary>
		/// Start and Stop do nothing here, and lastData changes only through SetLocation, unlike
		/// Unity, where Start begins location updates from the device.
		/// </summary>
		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { }
		public void Stop() { }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; internal set; }
		public Vector3 gravity { get; internal set; }
		internal Gyroscope() { attitude = Quaternion.identity; gravity = new Vector3(0f, 0f, -1f); }
	}

	public static class Input
	{
		private static readonly LocationService _location = new LocationService();
		private static readonly Gyroscope _gyro = new Gyroscope();
		// host actions wait here for the frame they are due in; they make that frame's state
		private static readonly List<KeyValuePair<int, System.Action>> pending = new List<KeyValuePair<int, System.Action>>();
		private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		private static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		private static Touch[] _touches = new Touch[0];
		private static bool touching;

		static Input() { Engine.beforeFrame += NextFrame; }

		public static LocationService location { get { return _location; } }
		public static Gyroscope gyro { get { return _gyro; } }
		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches { get { return _touches.ToArray(); } }
		public static int touchCount { get { return _touches.Length; } }
		public static Touch GetTouch(int index) { return _touches[index]; }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return mouseHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

		private static void NextFrame()
		{
			down.Clear(); up.Clear();
			for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
			_touches = touching ? new[] { new Touch { position = _touches[0].position, phase = TouchPhase.Stationary } } : new Touch[0];
			var due = pending.Where(p => p.Key <= Time.frameCount).ToArray();
			pending.RemoveAll(p => p.Key <= Time.frameCount);
			foreach (var p in due) p.Value();
		}

		/// <summary>Queues a host action for the frame after the next `delay` ones.</summary>
		private static void Later(int delay, System.Action action) { pending.Add(new KeyValuePair<int, System.Action>(Time.frameCount + 1 + delay, action)); }

		internal static void Key(KeyCode key, bool press, int delay)
		{
			Later(delay, () =>
			{
				if (press && held.Add(key)) down.Add(key);
				if (!press && held.Remove(key)) up.Add(key);
			});
		}

		/// <summary>The first touch, which Unity also reports as mouse button 0.</summary>
		internal static void Pointer(Vector2 position, TouchPhase phase, int delay)
		{
			Later(delay, () =>
			{
				mousePosition = new Vector3(position.x, position.y, 0f);
				if (phase == TouchPhase.Began) { mouseHeld[0] = mouseDown[0] = true; touching = true; }
				if (phase == TouchPhase.Ended) { mouseHeld[0] = false; mouseUp[0] = true; touching = false; }
				_touches = new[] { new Touch { position = position, phase = phase } };
			});
		}

		internal static void SetLocation(float latitude, float longitude, float accuracy, double timestamp)
		{
			_location.data = new LocationInfo { latitude = latitude, longitude = longitude, horizontalAccuracy = accuracy, timestamp = timestamp };
		}
	}
}
