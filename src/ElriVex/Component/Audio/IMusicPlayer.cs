using UnityEngine;

namespace ElriVex.Component.Audio
{
    /// <summary>
    /// Background music. Each started track gets an id, which names it in later calls.
    /// </summary>
    public interface IMusicPlayer
    {
        bool IsMusicClipCodePlaying(int id);

        /// <summary>
        /// Fades out the track previousId over fadeOut seconds while the new clip fades in over
        /// fadeIn seconds; returns the new track's id.
        /// </summary>
        int ChangeMusicClip(AudioClip clip, int previousId, float fadeOut, float fadeIn);
    }
}
