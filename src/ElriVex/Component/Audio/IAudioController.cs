namespace ElriVex.Component.Audio
{
    /// <summary>
    /// The player's sound settings; they are kept across starts.
    /// </summary>
    public interface IAudioController
    {
        bool MusicEnabled { get; set; }
        bool SoundEnabled { get; set; }
        bool IsVibration { get; set; }
    }
}
