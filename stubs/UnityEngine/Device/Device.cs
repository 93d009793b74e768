// Stand-in for the phone and the game's Android plugin: the device state the host sets, what the phone keeps across starts (in the data
// folder), and the plugin's answers to the scripts' calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Device
	{
		/// <summary>Ask: granted when the app asks; Denied: refused this time; PermanentlyDenied: refused for good.</summary>
		public enum Permission { Granted, Ask, Denied, PermanentlyDenied }

		public static Permission locationPermission = Permission.Granted;
		/// <summary>Kept across starts, as the phone keeps the app's permissions.</summary>
		public static Permission cameraPermission
		{
			get { return (Permission)Enum.Parse(typeof(Permission), Kept("camera") ?? "Ask"); }
			set { Keep("camera", value.ToString()); }
		}
		public static bool gpsEnabled = true, hasGyroscope = true, hasRearCamera = true;
		/// <summary>What the gyro sensor manager reports (degrees).</summary>
		public static float[] rotationAngles = new float[3];
		/// <summary>The Google account on the phone; sign-in is refused while it is null. The account signed in to the app is kept (Kept).</summary>
		public static string googleId, googleToken;

		private sealed class Fix { public double latitude, longitude, accuracy; public long time; public int mock; }
		private static readonly long bootMillis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		private static readonly List<Fix> stored = new List<Fix>();
		private static Fix fix;
		private static bool fineStarted, backgroundStarted;
		private static string googleTarget, googleMethod;

		/// <summary>A new GPS fix, timed by the simulated clock. Mock flags: 1 = from a mock provider, 2 = possibly mocked
		/// (counts only while the gyro stands still).</summary>
		public static void SetFix(double latitude, double longitude, double accuracy = 5, int mockFlags = 0)
		{
			fix = new Fix { latitude = latitude, longitude = longitude, accuracy = accuracy, mock = mockFlags, time = bootMillis + (long)(Time.realtimeSinceStartup * 1000) };
			if (backgroundStarted) stored.Add(fix);
		}

		/// <summary>No signal until the next SetFix.</summary>
		public static void LoseFix() { fix = null; }

		internal static readonly AndroidJavaObject activity = new AndroidJavaObject(Activity);
		private static readonly AndroidJavaObject sensorManager = new AndroidJavaObject((m, a) => m == "getRotationAngles" ? rotationAngles.ToArray() : Known(m, "startSensorManager", "stopSensorManager"));

		private static object Activity(string method, object[] args)
		{
			switch (method)
			{
				case "getGpsStatus": return locationPermission != Permission.Granted ? "DENIED" : gpsEnabled ? "OK" : "DISABLED";
				case "getFineLocationJson": return FineJson();
				case "startFineLocationService":
					if (locationPermission == Permission.Ask) locationPermission = Permission.Granted;
					fineStarted = true;
					return null;
				case "stopFineLocationService": fineStarted = false; return null;
				case "startLocationService": backgroundStarted = true; return null;
				case "stopLocationService": backgroundStarted = false; return null;
				case "getLocationsJson": return Json(stored.Where(f => f.time >= Convert.ToInt64(args[0])).Select(f => Fields(f)).ToList());
				case "deleteLocationsBefore": stored.RemoveAll(f => f.time < Convert.ToInt64(args[0])); return null;
				case "sensorManager": return hasGyroscope ? sensorManager : null;
				case "hasCameraPermission": return CameraPermission((AndroidJavaProxy)args[0]);
				case "initGoogleAuth": googleTarget = (string)args[0]; googleMethod = (string)args[1]; return null;
				case "getGoogleAuthToken": return Kept("googleToken");
				case "startGoogleAuth":
					if (googleId != null) { Keep("googleId", googleId); Keep("googleToken", googleToken); }
					GoogleAnswer(googleId != null);
					return null;
				case "refreshAuthToken": GoogleAnswer(Kept("googleId") != null); return null;
				case "googleSignOut": Keep("googleId", null); Keep("googleToken", null); return null;
				case "openApplicationPermissionSettings": Log("opened the app's permission settings"); return null;
				case "setupErrorReporter": Log("error reporter for " + args[0] + ", portal " + args[1] + ", user " + args[2]); return null;
				case "reportError": Log("error report: " + args[0]); return null;
			}
			throw new Exception("java.lang.NoSuchMethodError: " + method);
		}

		private static object Known(string method, params string[] names)
		{
			if (!names.Contains(method)) throw new Exception("java.lang.NoSuchMethodError: " + method);
			return null;
		}

		/// <summary>STARTED with a fix; else why not (PERMANENTLY_DENIED, STOPPED, DENIED, NO_SIGNAL).</summary>
		private static string FineJson()
		{
			string status = locationPermission == Permission.PermanentlyDenied ? "PERMANENTLY_DENIED" : !fineStarted ? "STOPPED"
				: locationPermission != Permission.Granted ? "DENIED" : !gpsEnabled || fix == null ? "NO_SIGNAL" : "STARTED";
			var f = Fields(status == "STARTED" ? fix : new Fix());
			f["bearing"] = 0.0; f["speed"] = 0.0; f["status"] = status;
			return Json(f);
		}

		private static Dictionary<string, object> Fields(Fix f)
		{
			return new Dictionary<string, object> { { "latitude", f.latitude }, { "longitude", f.longitude }, { "accuracy", f.accuracy }, { "time", f.time }, { "fromMockProvider", f.mock } };
		}

		private static string Json(object value) { return System.Text.Json.JsonSerializer.Serialize(value); }

		/// <summary>Ask prompts and grants (onSuccess follows); PermanentlyDenied answers onPermanentlyDenied; Denied stays silent.</summary>
		private static bool CameraPermission(AndroidJavaProxy callback)
		{
			if (cameraPermission == Permission.Granted) return true;
			if (cameraPermission == Permission.Ask)
			{
				cameraPermission = Permission.Granted;
				Engine.Schedule(0f, () => callback.Invoke("onSuccess"));
			}
			else if (cameraPermission == Permission.PermanentlyDenied) Engine.Schedule(0f, () => callback.Invoke("onPermanentlyDenied"));
			return false;
		}

		/// <summary>Delivers "false:id,token" (the kept sign-in) or "true:" (refused) as UnitySendMessage does.</summary>
		private static void GoogleAnswer(bool signIn)
		{
			string data = signIn ? "false:" + Kept("googleId") + "," + Kept("googleToken") : "true:";
			string target = googleTarget, method = googleMethod;
			Engine.Schedule(0f, () =>
			{
				var go = GameObject.Find(target);
				if (go != null) go.SendMessage(method, data);
			});
		}

		private static string KeptPath { get { return Path.Combine(Engine.DataPath, "device.json"); } }

		private static Dictionary<string, string> KeptValues()
		{
			return File.Exists(KeptPath) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(KeptPath)) : new Dictionary<string, string>();
		}

		/// <summary>What the device keeps across starts, in the data folder beside the PlayerPrefs: permissions and sign-ins.</summary>
		public static string Kept(string key)
		{
			string value;
			return KeptValues().TryGetValue(key, out value) ? value : null;
		}

		/// <summary>Keeps the value (null forgets it).</summary>
		public static void Keep(string key, string value)
		{
			if (Kept(key) == value) return;
			var values = KeptValues();
			if (value == null) values.Remove(key);
			else values[key] = value;
			Directory.CreateDirectory(Engine.DataPath);
			File.WriteAllText(KeptPath, Json(values));
		}

		private static void Log(string message) { Console.Error.WriteLine("[Device] " + message); }
	}
}
