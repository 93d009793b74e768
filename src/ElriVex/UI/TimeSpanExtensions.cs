namespace ElriVex.UI
{
    /// <summary>
    /// TimeSpanEx's formats as extension methods on a number of seconds.
    /// </summary>
    public static class TimeSpanExtensions
    {
        public static string ToUserString(this float seconds)
        {
            return TimeSpanEx.ToUserString(seconds);
        }

        public static string ToUserString(this int seconds)
        {
            return TimeSpanEx.ToUserString(seconds);
        }

        public static string ToStandardString(this float seconds)
        {
            return TimeSpanEx.ToStandardString(seconds);
        }
    }
}
