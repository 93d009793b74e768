/*
 * Builds Async calls for catching a creature: start, throw a ball, feed, and stop. Start and feed
 * both expect the creature's catching state back, a throw expects a catch result, and stop expects
 * no typed reply. Every call after start names the creature by its string id.
 */
using ElriVex.Command;
using Gen;

namespace Service.Gen
{
    public class GamePlayService
    {
        public Async<FCatchingCreature> StartCatchingCreature(FCreatureRequest request) => new Async<FCatchingCreature>("GamePlayService", "StartCatchingCreature", request);

        /// <summary>
        /// A quality of -1 means the ball missed.
        /// </summary>
        public Async<FCatchCreatureResult> TryCatchCreature(string creatureId, ItemType ball, float quality, bool spin) => new Async<FCatchCreatureResult>("GamePlayService", "TryCatchCreature", creatureId, ball, quality, spin);

        /// <summary>
        /// The only caller passes no quality.
        /// </summary>
        public Async<FCatchingCreature> FeedCreature(string creatureId, ItemType food, float? quality) => new Async<FCatchingCreature>("GamePlayService", "FeedCreature", creatureId, food, quality);

        /// <summary>
        /// Only the creature id is sent; the reply is untyped.
        /// </summary>
        public Async<object> StopCatchingCreature(string creatureId) => new Async<object>("GamePlayService", "StopCatchingCreature", creatureId);
    }
}
