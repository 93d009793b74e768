/*
 * Dungeon outline shapes: CIRCLE 0, SQUARE 1, RECTANGLE 2.
 */
namespace Gen
{
		public enum DungeonShapeType {
		CIRCLE,
		SQUARE,
		RECTANGLE,
	}
}
