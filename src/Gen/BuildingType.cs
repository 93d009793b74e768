/*
 * Map building kinds numbered by order; the five ELEMENTAL_ members take values 9 through 13.
 */
namespace Gen
{
	public enum BuildingType {
		STOP,
		ARENA,
		OBELISK,
		LIBRARY,
		MOCK,
		PORTAL,
		DUNGEON_STOP,
		ALTAR,
		ROOST,
		ELEMENTAL_FIRE,
		ELEMENTAL_WATER,
		ELEMENTAL_WIND,
		ELEMENTAL_EARTH,
		ELEMENTAL_DUNGEON,
	}
}
