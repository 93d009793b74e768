/*
 * Builds Async calls that discard or use items. Each passes the service name, the method name and
 * its arguments in order, and most expect an avatar update back.
 */
using ElriVex.Command;
using Gen;

namespace Service.Gen
{
    public class ItemService
    {
        /// <summary>
        /// Answers whether the items were removed.
        /// </summary>
        public Async<bool> DiscardItems(ItemType type, int count) => new Async<bool>("ItemService", "DiscardItems", type, count);

        /// <summary>
        /// Super vision alone carries a map position, the center coordinates.
        /// </summary>
        public Async<FAvaUpdate> UseSuperVision(GeoCoords center) => new Async<FAvaUpdate>("ItemService", "UseSuperVision", center);

        public Async<FAvaUpdate> UseIncense() => new Async<FAvaUpdate>("ItemService", "UseIncense");

        public Async<FAvaUpdate> UseExperienceBooster() => new Async<FAvaUpdate>("ItemService", "UseExperienceBooster");

        /// <summary>
        /// Alone in this class, UseShovel takes the client request and expects a general FUpdate
        /// rather than an FAvaUpdate.
        /// </summary>
        public Async<FUpdate> UseShovel(FClientRequest clientRequest) => new Async<FUpdate>("ItemService", "UseShovel", clientRequest);
    }
}
