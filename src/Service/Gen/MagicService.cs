/*
 * Builds Async calls for altars: reading details, placing and removing them, casting, changing the
 * recipe, converting runes, and putting or taking runes in altar slots. Calls on an existing altar
 * identify it by an FBuildingRequest. Placing and removing use GeoCoords instead.
 */
using ElriVex.Command;
using Gen;

namespace Service.Gen
{
    /// <summary>
    /// passwordHash is null for an altar without a password.
    /// </summary>
    public class MagicService
    {
        public Async<FUpdate> GetAltarDetailsV2(FBuildingRequest altar, string passwordHash) => new Async<FUpdate>("MagicService", "GetAltarDetailsV2", altar, passwordHash);

        /// <summary>
        /// The shared flag and the password hash are forwarded after the recipe, in that order.
        /// </summary>
        public Async<FUpdate> PutAltar(GeoCoords coords, RecipeType recipe, bool shared, string passwordHash) => new Async<FUpdate>("MagicService", "PutAltar", coords, recipe, shared, passwordHash);

        public Async<FUpdate> RemoveAltar(GeoCoords coords) => new Async<FUpdate>("MagicService", "RemoveAltar", coords);

        public Async<FUpdate> CastSpell(FBuildingRequest altar) => new Async<FUpdate>("MagicService", "CastSpell", altar);

        public Async<FAltarDetails> ChangeAltarSpell(FBuildingRequest altar, RecipeType recipe) => new Async<FAltarDetails>("MagicService", "ChangeAltarSpell", altar, recipe);

        /// <summary>
        /// Expects a bag update rather than the general FUpdate that most altar calls return.
        /// </summary>
        public Async<FBagUpdate> ConvertRunes(ItemType rune) => new Async<FBagUpdate>("MagicService", "ConvertRunes", rune);

        /// <summary>
        /// PutRune and TakeRune take the same arguments in the same order, so only the method name
        /// string tells them apart.
        /// </summary>
        public Async<FUpdate> PutRune(FBuildingRequest altar, string passwordHash, int slot) => new Async<FUpdate>("MagicService", "PutRune", altar, passwordHash, slot);

        public Async<FUpdate> TakeRune(FBuildingRequest altar, string passwordHash, int slot) => new Async<FUpdate>("MagicService", "TakeRune", altar, passwordHash, slot);
    }
}
