using UnityEngine;

namespace ElriVex.Component.Audio
{
    public interface IAudioPlayer
    {
        /// <summary>
        /// Plays a non-positional effect; at most maxChannels effects sound at once.
        /// </summary>
        void PlayAudioClip2D(AudioClip clip, float volume, bool loop, int maxChannels);
    }
}
