namespace Util
{
    /// <summary>
    /// A second, minute, hour and day in milliseconds.
    /// </summary>
    public static class Dhms
    {
        public const long s = 1000;
        public const long m = 60 * s;
        public const long h = 60 * m;
        public const long d = 24 * h;
    }
}
