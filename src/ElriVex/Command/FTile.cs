/*
 * Tile key made of a tile string and a dungeon id, with value equality so it can key dictionaries
 * such as the tile cache in FUpdateRequest, and a two-string wire form.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FTile : FObject
    {
        public string tile;
        public string dungeonId;

        /// <summary>
        /// Tiles are dictionary keys, so two tiles with the same tile and dungeon are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as FTile;
            return other != null && tile == other.tile && dungeonId == other.dungeonId;
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR, so this is (tile hash * 397) ^ dungeonId hash; a
            // null part counts as 0, and two nulls give 0.
            return (tile != null ? tile.GetHashCode() : 0) * 397 ^ (dungeonId != null ? dungeonId.GetHashCode() : 0);
        }

        public void ReadExternal(FInputStream stream)
        {
            tile = stream.ReadUtfString();
            dungeonId = stream.ReadUtfString();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteUtfString(tile);
            stream.WriteUtfString(dungeonId);
        }
    }
}
