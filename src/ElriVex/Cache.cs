using ElriVex.Cached;

namespace ElriVex
{
    /// <summary>
    /// The client's copies of server values that screens read often.
    /// </summary>
    public static class Cache
    {
        public static readonly BagCache Bag = new BagCache();
        public static readonly UserCreaturesCache UserCreatures = new UserCreaturesCache();
        public static readonly CreadexCache Creadex = new CreadexCache();

        /// <summary>
        /// Drops every copy and reads it anew from the server; called on entering the world.
        /// </summary>
        public static void InitLoad()
        {
            Bag.Invalidate();
            UserCreatures.Invalidate();
            Creadex.Invalidate();
            Bag.Update();
            UserCreatures.Update();
            Creadex.Update();
        }
    }
}
