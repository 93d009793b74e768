/*
 * Asset handles for the item UI prefabs: egg item, incubator tile and creature tile.
 */
namespace ElriVex.Main
{
    public class InterfaceItems
    {
        public GameObjectAsset egg = new GameObjectAsset("UI/items/EggItem");
        public GameObjectAsset incubator = new GameObjectAsset("UI/items/IncubatorTile");
        public GameObjectAsset creatureTile = new GameObjectAsset("UI/items/CreatureTile");
    }
}
