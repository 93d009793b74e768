/*
 * Central catalog of UI prefab asset handles. Each field is a GameObjectAsset built from a
 * resource path under UI/. Item and quest prefabs are grouped in their own nested catalogs.
 * Callers reach a prefab through its field, so renaming a prefab means changing only its path
 * string here.
 */
namespace ElriVex.Main
{
    public class Interfaces
    {
        /// <summary>
        /// Nested catalogs for UI/items and UI/quest prefabs.
        /// </summary>
        public InterfaceItems items = new InterfaceItems();
        public InterfaceQuest quest = new InterfaceQuest();
        public GameObjectAsset avaSmallPanel = new GameObjectAsset("UI/AvaSmallPanel");
        public GameObjectAsset storagePanel = new GameObjectAsset("UI/Storage");
        public GameObjectAsset creaturesHeal = new GameObjectAsset("UI/CreaturesHealMain");
        public GameObjectAsset arenaPanel = new GameObjectAsset("UI/ArenaPanel");
        public GameObjectAsset encounterPanel = new GameObjectAsset("UI/EncounterPanel");
        public GameObjectAsset activePointPanel = new GameObjectAsset("UI/ActivePointPanel");
        public GameObjectAsset chestPanel = new GameObjectAsset("UI/ChestPanel");
        public GameObjectAsset shopPanel = new GameObjectAsset("UI/ShopPanel");
        public GameObjectAsset modalDialog = new GameObjectAsset("UI/ModalDialog");
        public GameObjectAsset newsDialog = new GameObjectAsset("UI/NewsDialog");
        public GameObjectAsset toastDialog = new GameObjectAsset("UI/ToastDialog");
        public GameObjectAsset fadeNotification = new GameObjectAsset("UI/FadeNotification");
        public GameObjectAsset candieNotification = new GameObjectAsset("UI/CandieNotification");
        public GameObjectAsset licenceDialog = new GameObjectAsset("UI/LicenceDialog");
        public GameObjectAsset creadexPanel = new GameObjectAsset("UI/CreadexPanel");
        public GameObjectAsset itemsPanel = new GameObjectAsset("UI/ItemsPanel");

        /// <summary>
        /// Path and field name match exactly here.
        /// </summary>
        public GameObjectAsset selectAlliancePanel = new GameObjectAsset("UI/SelectAlliancePanel");

        /// <summary>
        /// Several field names differ from their prefab names. For example, hatchedEgg loads
        /// EggOpeningPanel, artifacts loads ArtifactsPanel, and roost loads RoostPanel.
        /// </summary>
        public GameObjectAsset debugPanel = new GameObjectAsset("UI/DebugPanel");
        public GameObjectAsset eggDetails = new GameObjectAsset("UI/EggDetails");
        public GameObjectAsset hatchedEgg = new GameObjectAsset("UI/EggOpeningPanel");
        public GameObjectAsset magicDialog = new GameObjectAsset("UI/MagicDialog");
        public GameObjectAsset mainMenuDialog = new GameObjectAsset("UI/MainMenuDialog");
        public GameObjectAsset artifacts = new GameObjectAsset("UI/ArtifactsPanel");
        public GameObjectAsset roost = new GameObjectAsset("UI/RoostPanel");
        public GameObjectAsset creatureAliasPanel = new GameObjectAsset("UI/CreatureAliasPanel");
        public GameObjectAsset radarPanel = new GameObjectAsset("UI/RadarPanel");
        public GameObjectAsset journalPanel = new GameObjectAsset("UI/JournalPanel");
        public GameObjectAsset buddyPanel = new GameObjectAsset("UI/BuddyPanel");
        public GameObjectAsset activeObjectsList = new GameObjectAsset("UI/ActiveObjectsList");
        public GameObjectAsset passwordPanel = new GameObjectAsset("UI/PasswordPanel");

        /// <summary>
        /// Settings panel prefab, loaded from directly under UI/.
        /// </summary>
        public GameObjectAsset settingsPanel = new GameObjectAsset("UI/SettingsPanel");

        /// <summary>
        /// Separate prefabs for the level-up and layer-up panels.
        /// </summary>
        public GameObjectAsset levelUpPanel = new GameObjectAsset("UI/LevelUpPanel");

        public GameObjectAsset layerUpPanel = new GameObjectAsset("UI/LayerUpPanel");
        
        /// <summary>
        /// These four load from the UI/Magic subfolder. The potion and remaster panels below load
        /// from UI/ itself.
        /// </summary>
        public GameObjectAsset putAltarPanel = new GameObjectAsset("UI/Magic/PutAltarPanel");
        public GameObjectAsset recipeListPanel = new GameObjectAsset("UI/Magic/RecipeListPanel");
        public GameObjectAsset altarPanel = new GameObjectAsset("UI/Magic/AltarPanel");
        public GameObjectAsset selectRecipe = new GameObjectAsset("UI/Magic/SelectRecipe");
        public GameObjectAsset usePotionPanel = new GameObjectAsset("UI/UsePotionPanel");
        public GameObjectAsset remasterPanel = new GameObjectAsset("UI/RemasterPanel");
    }
}
