/*
 * Asset handles for the quest UI prefabs: obelisk panel, quest info panel and result screen.
 */
namespace ElriVex.Main
{
    public class InterfaceQuest
    {
        public GameObjectAsset obeliskPanel = new GameObjectAsset("UI/quest/ObeliskPanel");
        public GameObjectAsset infoPanel = new GameObjectAsset("UI/quest/QuestPanel");
        public GameObjectAsset questResultScreen = new GameObjectAsset("UI/quest/QuestResultScreen");
    }
}
