/*
 * Buff kinds numbered by order from ATTACKER_CP_BOOST 0 to SYSTEM_MAINTENANCE 11; INCENSE_BOOST
 * and INCENCE are separate members.
 */
namespace Gen {
public enum BuffType {
    ATTACKER_CP_BOOST,
	BEST_BALL_LUCK,
	BEST_POTION_LUCK,
    TWO_EXTRA_ITEMS_IN_STOP_LOOT,
	INCENSE_BOOST,
	INCENCE,
	EXPERIENCE_BOOSTER,
	SUPER_VISION,
	DOUBLE_DROP_FROM_STOPS,
	PERSONAL_STOP_FIELD,
	ACTIVATION_RADIUS_IMPROVE,
	SYSTEM_MAINTENANCE,
}
}
