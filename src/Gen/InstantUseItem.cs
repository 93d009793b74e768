/*
 * Instant-use items, each naming one cooldown to reduce: library, arena tribute or wizard battle.
 */
namespace Gen
{
	public enum InstantUseItem {
		LIBRARY_COOLDOWN_REDUCE,
		ARENA_TRIBUTE_COOLDOWN_REDUCE,
		WIZARD_BATTLE_COOLDOWN_REDUCE,
	}
}
