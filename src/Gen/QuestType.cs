/*
 * Quest goals numbered 0 to 9 by declaration order, from WIN_ARENA_MONSTER to CHAIN_OF_STOP.
 */
namespace Gen {
    public enum QuestType {
        WIN_ARENA_MONSTER,
	OPEN_EGGS,
	COLLECT_ARENA_TRIBUTE,
	CAPTURE_LIBRARY,
	CAPTURE_WILD_MONSTER,
	CAPTURE_WILD_MONSTER_ELEMENT,
	FIND_DUNGEON_WITH_ROOST,
	CAPTURE_ALL_IN_DUNGEON,
	OPEN_CHEST,
	CHAIN_OF_STOP
    }
}
