namespace Util
{
    /// <summary>
    /// Easing curves over t in [0, 1].
    /// </summary>
    public static class Easing
    {
        public static float EaseInQuint(float t)
        {
            return t * t * t * t * t;
        }

        public static float EaseOutCubic(this float t)
        {
            var u = 1 - t;
            return 1 - u * u * u;
        }
    }
}
