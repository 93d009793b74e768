// Stand-in for UnityEngine.Screen, SystemLanguage and SceneManagement: a fixed portrait phone screen and the one scene the host builds.
using System.Linq;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public sealed class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek,
		Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
		SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed, writable values in this stub, unlike Unity, where width, height and dpi are
		/// read-only and report the device's actual screen.
		/// </summary>
		public static int width = 1080;
		public static int height = 1920;
		public static float dpi = 420f;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static bool fullScreen = true;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public GameObject[] GetRootGameObjects() { return Engine.Roots().ToArray(); }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(); }
	}
}
