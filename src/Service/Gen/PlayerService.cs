/*
 * Builds Async calls for the player's own state. These cover avatar and bag, store and in-game
 * purchases, bag and storage upgrades, artifacts, active objects and tribute, journal and quests,
 * alliance, buddy, nickname and settings. Each method passes the service name, the method name and
 * its arguments in parameter order to a new Async. The Async's type argument is the expected
 * reply.
 */
using ElriVex.Command;
using Gen;

namespace Service.Gen
{
    public class PlayerService
    {
        public Async<FAvaUpdate> GetAvaUpdate() => new Async<FAvaUpdate>("PlayerService", "GetAvaUpdate");

        public Async<FBagUpdate> GetBag() => new Async<FBagUpdate>("PlayerService", "GetBag");

        /// <summary>
        /// Store purchase: price and currency travel as strings, the localized price as a double,
        /// and the receipt as given.
        /// </summary>
        public Async<FAvaUpdate> BuyCoins(string productId, string receipt, string price, string currency, double localizedPrice) => new Async<FAvaUpdate>("PlayerService", "BuyCoins", productId, receipt, price, currency, localizedPrice);

        /// <summary>
        /// Reports a failed store purchase with the same product, receipt, price and currency
        /// fields as BuyCoins, plus the store and a reason. It expects no typed reply.
        /// </summary>
        public Async<object> PurchaseError(string productId, string store, string receipt, string price, string currency, string reason) => new Async<object>("PlayerService", "PurchaseError", productId, store, receipt, price, currency, reason);

        public Async<object> UpdatePushRegistrationId(string deviceId, string providerName, string registrationId) => new Async<object>("PlayerService", "UpdatePushRegistrationId", deviceId, providerName, registrationId);

        public Async<FShopConfig> GetShopConfig() => new Async<FShopConfig>("PlayerService", "GetShopConfig");

        /// <summary>
        /// In-game shop purchase: the price is an int sent after the item type and quantity, unlike
        /// the string price of BuyCoins.
        /// </summary>
        public Async<FAvaUpdate> Buy(ItemType itemType, int qty, int price) => new Async<FAvaUpdate>("PlayerService", "Buy", itemType, qty, price);

        /// <summary>
        /// The whole SaleSetConfig is forwarded as the single argument.
        /// </summary>
        public Async<FAvaUpdate> BuySaleSet(SaleSetConfig saleSet) => new Async<FAvaUpdate>("PlayerService", "BuySaleSet", saleSet);

        public Async<FAvaUpdate> UpgradeBag() => new Async<FAvaUpdate>("PlayerService", "UpgradeBag");

        public Async<FAvaUpdate> UpgradeCreatureStorage() => new Async<FAvaUpdate>("PlayerService", "UpgradeCreatureStorage");

        public Async<FAvaUpdate> BuyArtifact(ArtifactName artifact) => new Async<FAvaUpdate>("PlayerService", "BuyArtifact", artifact);

        /// <summary>
        /// RemoveArtifact expects only an artifacts update, while BuyArtifact expects a full avatar
        /// update.
        /// </summary>
        public Async<FArtifactsUpdate> RemoveArtifact(ArtifactName artifact) => new Async<FArtifactsUpdate>("PlayerService", "RemoveArtifact", artifact);

        /// <summary>
        /// GetActiveObjects and CollectTribute both send the UTC offset in seconds as their only
        /// argument and expect the same FActiveObjectsUpdate reply.
        /// </summary>
        public Async<FActiveObjectsUpdate> GetActiveObjects(int utcOffsetSeconds) => new Async<FActiveObjectsUpdate>("PlayerService", "GetActiveObjects", utcOffsetSeconds);

        public Async<FActiveObjectsUpdate> CollectTribute(int utcOffsetSeconds) => new Async<FActiveObjectsUpdate>("PlayerService", "CollectTribute", utcOffsetSeconds);

        public Async<FJournalUpdate> GetJournalUpdate() => new Async<FJournalUpdate>("PlayerService", "GetJournalUpdate");

        public Async<FDailyQuest> GetDailyQuest() => new Async<FDailyQuest>("PlayerService", "GetDailyQuest");

        /// <summary>
        /// Obelisk calls send the client request first, then the obelisk's building request. Both
        /// expect obelisk details back.
        /// </summary>
        public Async<FObeliskDetails> ChangeDailyQuest(FClientRequest clientRequest, FBuildingRequest obelisk) => new Async<FObeliskDetails>("PlayerService", "ChangeDailyQuest", clientRequest, obelisk);

        public Async<FWeeklyQuest> GetWeeklyQuest(FClientRequest clientRequest) => new Async<FWeeklyQuest>("PlayerService", "GetWeeklyQuest", clientRequest);

        public Async<FObeliskDetails> OpenWeeklyQuestFragment(FClientRequest clientRequest, FBuildingRequest obelisk) => new Async<FObeliskDetails>("PlayerService", "OpenWeeklyQuestFragment", clientRequest, obelisk);

        /// <summary>
        /// The bonus goes as an int after the alliance type.
        /// </summary>
        public Async<FUpdate> SelectAlliance(AllianceType type, int bonus) => new Async<FUpdate>("PlayerService", "SelectAlliance", type, bonus);

        public Async<object> MarkAllianceChooseScreenSeen() => new Async<object>("PlayerService", "MarkAllianceChooseScreenSeen");

        public Async<FAvaUpdate> SelectBuddy(string creatureId) => new Async<FAvaUpdate>("PlayerService", "SelectBuddy", creatureId);

        /// <summary>
        /// The nickname is sent as given, and the reply is a dedicated nickname result rather than
        /// an avatar update.
        /// </summary>
        public Async<FUpdateNicknameResult> SaveNickname(string nickname) => new Async<FUpdateNicknameResult>("PlayerService", "SaveNickname", nickname);

        /// <summary>
        /// Avatar appearance details are sent as one int.
        /// </summary>
        public Async<object> SaveUserSettings(int avatarAppearanceDetails) => new Async<object>("PlayerService", "SaveUserSettings", avatarAppearanceDetails);
    }
}
