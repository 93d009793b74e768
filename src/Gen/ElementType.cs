/*
 * Element kinds WATER 0 to DUNGEON 4; BuildingType lists its ELEMENTAL_ members in another order,
 * so no fixed offset maps one to the other.
 */
namespace Gen
{
	public enum ElementType {
		WATER,
		WIND,
		FIRE,
		EARTH,
		DUNGEON,
	}
}
