// Stand-in for Handheld, SystemInfo, Profiler, AudioSource/AudioListener and WebCamTexture: state kept or read from Device; nothing touches hardware.
using System;

namespace UnityEngine
{
	public static class Handheld
	{
		public static int vibrations { get; private set; }
		public static void Vibrate() { vibrations++; }
	}

	public static class SystemInfo
	{
		public static bool supportsGyroscope { get { return Device.hasGyroscope; } }
	}

	public class AudioListener : Behaviour { }

	/// <summary>Silent: a played clip counts as playing until Stop.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public struct WebCamDevice
	{
		public string name { get; internal set; }
		public bool isFrontFacing { get; internal set; }
	}

	/// <summary>A blank texture of the requested size; the rear camera is there while Device.hasRearCamera.</summary>
	public class WebCamTexture : Texture
	{
		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { name = deviceName; width = requestedWidth; height = requestedHeight; }

		public static WebCamDevice[] devices
		{
			get
			{
				var front = new WebCamDevice { name = "Camera 1", isFrontFacing = true };
				return Device.hasRearCamera ? new[] { new WebCamDevice { name = "Camera 0" }, front } : new[] { front };
			}
		}

		public bool isPlaying { get; private set; }
		public int videoRotationAngle { get { return 0; } }
		public bool videoVerticallyMirrored { get { return false; } }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}
}

namespace UnityEngine.Profiling
{
	/// <summary>Memory figures from the .NET runtime.</summary>
	public static class Profiler
	{
		public static long GetMonoUsedSizeLong() { return GC.GetTotalMemory(false); }
		public static long GetMonoHeapSizeLong() { return GC.GetGCMemoryInfo().HeapSizeBytes; }
		public static long GetTotalAllocatedMemoryLong() { return Environment.WorkingSet; }
		public static long GetTotalReservedMemoryLong() { return GC.GetGCMemoryInfo().TotalCommittedBytes; }
		public static long GetTotalUnusedReservedMemoryLong() { return Math.Max(0L, GetTotalReservedMemoryLong() - GetMonoUsedSizeLong()); }
	}
}
