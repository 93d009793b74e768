// Stand-in for UnityEngine.Time: simulated time, advanced by Engine each frame.
namespace UnityEngine
{
	public static class Time
	{
		private static float _timeScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float fixedDeltaTime { get { return deltaTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }

		/// <summary>A new start of the program: the clocks begin at zero again.</summary>
		internal static void Reset() { time = unscaledTime = 0; }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			deltaTime = step * _timeScale;
			time += deltaTime;
		}
	}
}
