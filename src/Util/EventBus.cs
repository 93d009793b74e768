using ElriVex.Command;
using ElriVex.Data;
using ElriVex.Gotcha.Logic;
using Gen;
using GoShared;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// One event channel. Handlers run in subscription order; a handler whose target behaviour
    /// has been destroyed is skipped, as that object would no longer answer in the engine.
    /// </summary>
    public class Observer<T>
    {
        public delegate void GenericEventHandler(T value);

        private GenericEventHandler _handlers;

        public void Subscribe(GenericEventHandler handler)
        {
            _handlers += handler;
        }

        public void Unsubscribe(GenericEventHandler handler)
        {
            _handlers -= handler;
        }

        public void Dispatch(T value)
        {
            if (_handlers == null) return;
            foreach (GenericEventHandler handler in _handlers.GetInvocationList())
            {
                var target = handler.Target as UnityEngine.Object;
                if (ReferenceEquals(target, null) || target != null)
                {
                    handler(value);
                }
            }
        }
    }

    /// <summary>
    /// The application-wide event channels.
    /// </summary>
    public static class EventBus
    {
        public static readonly Observer<FAvaUpdate> AVATAR_UPDATE = new Observer<FAvaUpdate>();
        public static readonly Observer<Coordinates> MAP_TAP = new Observer<Coordinates>();
        public static readonly Observer<Coordinates> MAP_LONG_TAP = new Observer<Coordinates>();
        public static readonly Observer<BuildingData> BUILDING_DESTROY = new Observer<BuildingData>();
        public static readonly Observer<RecipeType> ALTAR_RECIPE_SELECTED = new Observer<RecipeType>();
        public static readonly Observer<SystemLanguage> CHANGE_LANGUAGE = new Observer<SystemLanguage>();
        public static readonly Observer<InAppEventInfo> IN_APP_EVENT = new Observer<InAppEventInfo>();
        /// <summary>
        /// true asks for a dodge to the left, false to the right; null clears the request.
        /// </summary>
        public static readonly Observer<bool?> ARENA_DODGE = new Observer<bool?>();
        public static readonly Observer<FArenaBattleResult> SHOW_ARENA_BATTLE_RESULT = new Observer<FArenaBattleResult>();
        public static readonly Observer<FEncounterBattleResult> SHOW_ENCOUNTER_BATTLE_RESULT = new Observer<FEncounterBattleResult>();
        public static readonly Observer<FWizardBattleResult> SHOW_WIZARD_BATTLE_RESULT = new Observer<FWizardBattleResult>();
        public static readonly Observer<bool> GOTCHA_CREATURE_DRAG = new Observer<bool>();
        public static readonly Observer<HitInfo> GOTCHA_CREATURE_HIT = new Observer<HitInfo>();
    }
}
