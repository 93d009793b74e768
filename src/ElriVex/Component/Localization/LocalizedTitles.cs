/*
 * Builds localization keys by joining a fixed prefix with an enum member name or a string, then
 * passes each key and any format arguments to LocalizationManager.GetLocalizedValue through Get.
 * Enum overloads call ToString and forward to the string overloads, so both forms always give the
 * same key. Candy names depend on creature names: Candie looks up the creature's title first and
 * passes it as the argument of the candy key.
 */
using Gen;

namespace ElriVex.Component.Localization
{
    /// <summary>
    /// Display names of game things, each a key built from the enum name: "key.item.POTION_HEAL_1",
    /// "key.creature.MONSTER_FIRE_3", "key.artifact.&lt;name&gt;.description", ...
    /// </summary>
    public static class LocalizedTitles
    {
        /// <summary>
        /// Every lookup goes through this one call, and args are passed on unchanged for the
        /// localized value to use.
        /// </summary>
        private static string Get(string key, params object[] args)
        {
            return LocalizationManager.GetLocalizedValue(key, args);
        }

        public static string Item(ItemType type)
        {
            return Item(type.ToString());
        }

        public static string Item(string type)
        {
            return Get("key.item." + type);
        }

        public static string ItemDescription(ItemType type)
        {
            return Get("key.item." + type + ".description");
        }

        public static string Artifact(ArtifactName artifact)
        {
            return Artifact(artifact.ToString());
        }

        public static string Artifact(string artifact)
        {
            return Get("key.artifact." + artifact);
        }

        public static string ArtifactDescription(string artifact)
        {
            return Get("key.artifact." + artifact + ".description");
        }

        public static string ArtifactDescriptionLong(string artifact)
        {
            return Get("key.artifact." + artifact + ".description.long");
        }

        public static string Buff(BuffType type)
        {
            return Get("key.buff." + type);
        }

        /// <summary>
        /// The time string goes in as a format argument, not as part of the key.
        /// </summary>
        public static string InstantUseItem(InstantUseItem item, string time)
        {
            return Get("key.instantUseItem." + item, time);
        }

        public static string Recipe(RecipeType recipe)
        {
            return Get("key.recipe." + recipe);
        }

        /// <summary>
        /// Unlike item and artifact descriptions, the marker comes before the name here: a recipe X
        /// gives key.recipe.descr.X, not key.recipe.X.description.
        /// </summary>
        public static string RecipeDescr(RecipeType recipe)
        {
            return Get("key.recipe.descr." + recipe);
        }

        public static string DonateCoins(int coins)
        {
            return Get("key.donate.coins", coins);
        }

        public static string SaleSet(string type)
        {
            return Get("key.saleSet." + type);
        }

        public static string QuestTitle(string questType)
        {
            return Get("key.quest.title." + questType);
        }

        /// <summary>
        /// questKey picks the key, and count goes in as an argument for the text to use.
        /// </summary>
        public static string QuestDesc(string questKey, int count)
        {
            return Get("key.quest.descr." + questKey, count);
        }

        public static string PersonalizationTitle(PersonalizedStop type)
        {
            return Get("key.personalization." + type);
        }

        public static string PersonalizationDescription(PersonalizedStop type)
        {
            return Get("key.personalization." + type + ".description");
        }

        public static string Candie(CreatureType candyType)
        {
            return Candie(candyType.ToString());
        }

        /// <summary>
        /// A candy is named after the creature type it belongs to.
        /// </summary>
        public static string Candie(string candyType)
        {
            // Passing null as the alias forces the key.creature lookup, so a candy for
            // MONSTER_FIRE_3 takes its argument from key.creature.MONSTER_FIRE_3.
            return Get("key.candy", Creature(null, candyType));
        }

        public static string Creature(CreatureType creature)
        {
            return Creature(null, creature.ToString());
        }

        /// <summary>
        /// With no arguments, creatureName is default(CreatureType), the enum's zero value, so the
        /// key ends with that value's ToString.
        /// </summary>
        public static string Creature(string alias = null, CreatureType creatureName = default(CreatureType))
        {
            return Creature(alias, creatureName.ToString());
        }

        /// <summary>
        /// The player's alias for the creature when it has one, else the name of its type.
        /// </summary>
        public static string Creature(string alias, string creature)
        {
            // An empty alias counts as none, so "" still falls back to the type's title.
            return string.IsNullOrEmpty(alias) ? Get("key.creature." + creature) : alias;
        }
    }
}
