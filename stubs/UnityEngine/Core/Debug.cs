// Stand-in for UnityEngine.Debug and Application: logs go to stderr and raise Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	/// <summary>
	/// Writes logs to stderr by level and raises logMessageReceived; Application answers as a fixed
	/// mobile player.
	/// </summary>
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum StackTraceLogType { None, ScriptOnly, Full }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Debug
	{
		/// <summary>Lowest level written to stderr (the host may raise it to keep its console quiet).</summary>
		public static LogType ConsoleLevel = LogType.Log;

		private static void Write(LogType type, string message, string stack)
		{
			if (type <= ConsoleLevel || type == LogType.Exception) Console.Error.WriteLine("[" + type + "] " + message + (type == LogType.Exception ? "\n" + stack : ""));
			Application.Raise(message, stack, type);
		}

		public static void Log(object message) { Write(LogType.Log, Convert.ToString(message), ""); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Convert.ToString(message), ""); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, Convert.ToString(message), new StackTrace(1).ToString()); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		internal static void Raise(string condition, string stackTrace, LogType type)
		{
			var handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}

		/// <summary>
		/// Fixed at Android here; Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static string persistentDataPath { get { System.IO.Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate = -1;
		/// <summary>
		/// Ignored here; Unity sets the stack trace each log type records.
		/// </summary>
		public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }
		/// <summary>Nothing is opened: the URL is logged for the host to see.</summary>
		public static void OpenURL(string url) { Console.Error.WriteLine("[OpenURL] " + url); }
		/// <summary>
		/// Only sets QuitRequested for the run loops to see; Unity closes the player.
		/// </summary>
		public static void Quit() { Engine.QuitRequested = true; }
	}
}
