/*
 * Each test matches the prefix of the enum member name, so POTION_HEAL_1 and any later
 * POTION_HEAL_n count as heals. A member renamed away from its prefix drops out of its group with
 * no error. ToString builds a new string on every call.
 */
using Gen;

namespace ElriVex
{
    /// <summary>
    /// Item kinds by name, so new tiers of a kind count without changes here.
    /// </summary>
    public static class ItemTypeEx
    {
        public static bool IsBall(this ItemType type)
        {
            return type.ToString().StartsWith("MAGIC_BALL_");
        }

        public static bool IsHeal(this ItemType type)
        {
            return type.ToString().StartsWith("POTION_HEAL_");
        }

        public static bool IsResurrection(this ItemType type)
        {
            return type.ToString().StartsWith("POTION_RESURRECTION_");
        }

        public static bool IsIncubator(this ItemType type)
        {
            return type.ToString().StartsWith("INCUBATOR_");
        }

        public static bool IsRune(this ItemType type)
        {
            return type.ToString().StartsWith("RUNE_");
        }

        public static bool IsFood(this ItemType type)
        {
            return type.ToString().StartsWith("FOOD_");
        }
    }
}
