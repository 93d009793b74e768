/*
 * Builds Async calls for developer commands. These grant coins, dust, candies, items, creatures,
 * experience and levels, or trigger quests, log events, push notifications and creature damage.
 * Each method passes the service name, the method name and its arguments in order. The type
 * argument gives the expected reply: FAvaUpdate for most resource grants, FUpdate for experience,
 * levels and spells, object where no typed reply is expected.
 */
using ElriVex.Command;
using Gen;

namespace Service.Gen
{
    public class DevModeService
    {
        /// <summary>
        /// Takes a SpellType directly, unlike MagicService.CastSpell, which takes an altar's
        /// building request.
        /// </summary>
        public Async<FUpdate> CastSpell(SpellType spell) => new Async<FUpdate>("DevModeService", "CastSpell", spell);

        public Async<FAvaUpdate> AddDust(int amount) => new Async<FAvaUpdate>("DevModeService", "AddDust", amount);

        public Async<FAvaUpdate> AddCoins(int amount) => new Async<FAvaUpdate>("DevModeService", "AddCoins", amount);

        public Async<FAvaUpdate> AddCandies(int amount) => new Async<FAvaUpdate>("DevModeService", "AddCandies", amount);

        public Async<FUpdate> AddExp(int amount) => new Async<FUpdate>("DevModeService", "AddExp", amount);

        public Async<FUpdate> LevelUp(int levels) => new Async<FUpdate>("DevModeService", "LevelUp", levels);

        /// <summary>
        /// Only this creature call expects the created FUserCreature back; the two bulk creature
        /// calls expect no typed reply.
        /// </summary>
        public Async<FUserCreature> AddRandomCreature() => new Async<FUserCreature>("DevModeService", "AddRandomCreature");

        public Async<object> AddAllCreatures() => new Async<object>("DevModeService", "AddAllCreatures");

        public Async<object> AddExistingCreatures() => new Async<object>("DevModeService", "AddExistingCreatures");

        public Async<FAvaUpdate> AddRandomEgg(ItemType egg) => new Async<FAvaUpdate>("DevModeService", "AddRandomEgg", egg);

        public Async<FAvaUpdate> AddLure() => new Async<FAvaUpdate>("DevModeService", "AddLure");

        public Async<FAvaUpdate> AddRecipes() => new Async<FAvaUpdate>("DevModeService", "AddRecipes");

        public Async<FAvaUpdate> AddRunes() => new Async<FAvaUpdate>("DevModeService", "AddRunes");

        public Async<FAvaUpdate> AddFood() => new Async<FAvaUpdate>("DevModeService", "AddFood");

        /// <summary>
        /// Shares its name with PlayerService.ChangeDailyQuest but takes no arguments and expects
        /// an FQuestUpdate instead of obelisk details.
        /// </summary>
        public Async<FQuestUpdate> ChangeDailyQuest() => new Async<FQuestUpdate>("DevModeService", "ChangeDailyQuest");

        public Async<FWeeklyQuestFragment> OpenMapFragment() => new Async<FWeeklyQuestFragment>("DevModeService", "OpenMapFragment");

        public Async<object> AddAllLogEvents() => new Async<object>("DevModeService", "AddAllLogEvents");

        public Async<object> SendPushNotification(int delay) => new Async<object>("DevModeService", "SendPushNotification", delay);

        /// <summary>
        /// The creature id and the damage amount are forwarded in that order.
        /// </summary>
        public Async<object> DamageCreature(string creatureId, int damage) => new Async<object>("DevModeService", "DamageCreature", creatureId, damage);
    }
}
