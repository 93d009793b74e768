/*
 * Personalized stop categories, numbered by order from BALLS as 0 to FOODS as 4.
 */
namespace Gen  {
    public enum PersonalizedStop {
        BALLS,
        HEALS,
        RESURRECTIONS,
        EGGS,
        FOODS
    }
}
