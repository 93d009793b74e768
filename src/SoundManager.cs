/*
 * Plays music and sound effects through the players on GameContext.i, loading clips from Resources
 * by enum name under "SoundManager/Music/" or "SoundManager/SoundEffects/". Each call does nothing
 * when the context or the relevant player is missing.
 */
using System;
using UnityEngine;
using ElriVex;
using ElriVex.Component.Audio;

public class SoundManager
{
	private static float FADE_OUT_TIME = 2f;
	private static float FADE_IN_TIME = 2f;
	private static int MAX_CHANNELS_COUNT = 3;

	public static void PlayMusic (MusicResources res)
	{
		if (GameContext.i != null && GameContext.i.musicPlayer != null) {
			// Requesting the track that is already playing does nothing, as long as its clip id is
			// still active.
			if (res == GameContext.i.musicPlaying && GameContext.i.musicPlayer.IsMusicClipCodePlaying (GameContext.i.musicPlayingId)) {
				return;
			}

			GameContext.i.musicPlaying = res;
			// The old track fades out over 2 seconds while the new one fades in over 2 seconds,
			// and the returned id is stored for the next comparison.
			GameContext.i.musicPlayingId = GameContext.i.musicPlayer.ChangeMusicClip (LoadMusicClip (res.ToString ()),
			                                                                          GameContext.i.musicPlayingId, FADE_OUT_TIME, FADE_IN_TIME);
		}
	}

	public static void PlaySound (SoundResources res)
	{
		if (GameContext.i != null && GameContext.i.audioPlayer != null) {
			GameContext.i.audioPlayer.PlayAudioClip2D (LoadSoundClip (res.ToString ()), 1f, false, MAX_CHANNELS_COUNT);
		}
	}

	public static void PlaySound (params SoundResources[] reslist)
	{
		if (GameContext.i != null && GameContext.i.audioPlayer != null) {
			// Range with int arguments excludes the upper bound, so each index from 0 to Length
			// minus 1 is equally likely.
			int i = UnityEngine.Random.Range (0, reslist.Length);
			PlaySound (reslist [i]);
		}
	}

	private static AudioClip LoadMusicClip (string name)
	{
		return LoadClip ("Music/" + name);
	}

	private static AudioClip LoadSoundClip (string name)
	{
		return LoadClip ("SoundEffects/" + name);
	}

	private static AudioClip LoadClip (string name)
	{
		string resourcePath = "SoundManager/" + name;

		AudioClip clip = Resources.Load <AudioClip> (resourcePath);

		// A missing clip is logged, and null is still returned to the caller.
		if (clip == null) {
			Debug.LogError ("Resource not found: " + name);
		}

		return clip;
	}
}
