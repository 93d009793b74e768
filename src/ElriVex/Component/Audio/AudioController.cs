/*
 * The constructor creates a persistent host whose AudioHost component calls Fade every frame, and
 * that per-frame call is what advances every music fade. Effects go through PlayAudioClip2D, which
 * keeps _effects ordered by start; music goes through ChangeMusicClip, which hands out rising ids
 * that callers pass back to fade a track out. Switch setters write PlayerPrefs at once and apply
 * to sources already playing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ElriVex.Component.Audio
{
    /// <summary>
    /// Music and effects over AudioSources on one host object it creates. Music tracks loop and
    /// cross-fade; a disabled switch mutes music and drops effects. Switches live in PlayerPrefs.
    /// </summary>
    public class AudioController : IAudioController, IAudioPlayer, IMusicPlayer
    {
        public static readonly bool DEFAULT_MUSIC_ENABLED = true;
        public static readonly bool DEFAULT_SOUND_ENABLED = true;

        /// <summary>
        /// Level is the logical volume from 0 to 1, target where it is heading and speed its change
        /// per second; the source volume follows level unless music is off.
        /// </summary>
        private class MusicTrack
        {
            public int id;
            public AudioSource source;
            public float level;
            public float target;
            public float speed;
        }

        private readonly GameObject _host;
        private readonly List<MusicTrack> _music = new List<MusicTrack>();
        private readonly List<AudioSource> _effects = new List<AudioSource>();
        /// <summary>
        /// Last id handed out; ids start at 1, so 0 never names a track.
        /// </summary>
        private int _lastMusicId;

        public AudioController()
        {
            _host = new GameObject("AudioController");
            // Keeps the host, its sources and the AudioHost updater alive across scene loads.
            Object.DontDestroyOnLoad(_host);
            _host.AddComponent<AudioHost>().controller = this;
        }

        public bool MusicEnabled
        {
            get { return GetSwitch("Audio.music", DEFAULT_MUSIC_ENABLED); }
            set
            {
                PlayerPrefs.SetInt("Audio.music", value ? 1 : 0);
                // A zero step leaves levels alone but reapplies every track's volume at once under
                // the new switch.
                Fade(0f);
            }
        }

        public bool SoundEnabled
        {
            get { return GetSwitch("Audio.sound", DEFAULT_SOUND_ENABLED); }
            set
            {
                PlayerPrefs.SetInt("Audio.sound", value ? 1 : 0);
                if (!value)
                {
                    // Sources stay in the list for reuse; only their playback stops.
                    _effects.ForEach(s => s.Stop());
                }
            }
        }

        public bool IsVibration
        {
            get { return GetSwitch("Audio.vibration", true); }
            set { PlayerPrefs.SetInt("Audio.vibration", value ? 1 : 0); }
        }

        private static bool GetSwitch(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        /// <summary>
        /// A free source is reused; with all channels busy the longest-playing one is taken.
        /// </summary>
        public void PlayAudioClip2D(AudioClip clip, float volume, bool loop, int maxChannels)
        {
            if (!SoundEnabled)
            {
                return;
            }
            var source = _effects.Find(s => !s.isPlaying);
            if (source == null)
            {
                // With maxChannels 2 and two busy sources, _effects[0], the one started earliest,
                // is taken.
                source = _effects.Count < maxChannels ? _host.AddComponent<AudioSource>() : _effects[0];
            }
            // Moving the chosen source to the end keeps the list ordered by start, which the
            // choice above relies on.
            _effects.Remove(source);
            _effects.Add(source);
            source.Stop();
            source.clip = clip;
            source.volume = volume;
            source.loop = loop;
            source.Play();
        }

        /// <summary>
        /// True while the track plays and is not fading out.
        /// </summary>
        public bool IsMusicClipCodePlaying(int id)
        {
            return _music.Exists(t => t.id == id && t.target > 0f);
        }

        public int ChangeMusicClip(AudioClip clip, int previousId, float fadeOut, float fadeIn)
        {
            foreach (var track in _music)
            {
                if (track.id == previousId)
                {
                    // Every track with previousId fades out; an unknown id, such as 0, fades
                    // nothing.
                    FadeTo(track, 0f, fadeOut);
                }
            }
            var next = new MusicTrack { id = ++_lastMusicId, source = _host.AddComponent<AudioSource>() };
            next.source.clip = clip;
            next.source.loop = true;
            // Starts silent and at level 0, so Fade raises it from nothing.
            next.source.volume = 0f;
            next.source.Play();
            FadeTo(next, 1f, fadeIn);
            _music.Add(next);
            return next.id;
        }

        private static void FadeTo(MusicTrack track, float target, float seconds)
        {
            track.target = target;
            // Speed is level per second: fadeIn 2 gives 0.5, about 0.008 per frame at 60 fps; zero
            // or negative seconds jump to the target on the next Fade.
            track.speed = seconds > 0f ? 1f / seconds : float.MaxValue;
        }

        /// <summary>
        /// Moves each track's level toward its target; a track faded out to silence is removed.
        /// </summary>
        private void Fade(float deltaTime)
        {
            // Iterates over a copy because finished tracks are removed from _music inside the
            // loop.
            foreach (var track in _music.ToArray())
            {
                var step = track.speed * deltaTime;
                track.level = track.level < track.target ? Mathf.Min(track.target, track.level + step) : Mathf.Max(track.target, track.level - step);
                // Level keeps moving while music is off, so turning music back on resumes at the
                // current level.
                track.source.volume = MusicEnabled ? track.level : 0f;
                if (track.target <= 0f && track.level <= 0f)
                {
                    track.source.Stop();
                    Object.Destroy(track.source);
                    _music.Remove(track);
                }
            }
        }

        private class AudioHost : MonoBehaviour
        {
            public AudioController controller;

            void Update()
            {
                // Unscaled time keeps fades running when the time scale is 0.
                controller.Fade(Time.unscaledDeltaTime);
            }
        }
    }
}
