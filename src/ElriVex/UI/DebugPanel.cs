/*
 * Developer cheat panel: each button handler asks Services.devMode for something on the server
 * (cast a spell, grant currency, items, creatures or quests) and then applies or reports the
 * reply. Replies arrive through OnSuccess callbacks and are handled in one of three ways:
 * FUpdate.OnServerUpdate, HandleUpdate for FAvaUpdate replies, or a fade notification that prints
 * the result. The scout button label follows the remaining scout charges through the AVATAR_UPDATE
 * subscription made in Awake, and Start seeds it from the cached profile.
 */
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.Main;
using Gen;
using Service;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ElriVex.UI
{
    public class DebugPanel : DialogBehaviour
    {
        public Text scoutText;

        /// <summary>
        /// Subscribing in Awake means avatar updates raised before Start still refresh scoutText.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            EventBus.AVATAR_UPDATE.Subscribe(OnUpdateAvatar);
        }

        /// <summary>
        /// Seeds the label from the profile's last avatar update, since the subscription alone
        /// shows nothing until the next event.
        /// </summary>
        protected void Start()
        {
            OnUpdateAvatar(UserProfile.avaUpdate);
        }

        /// <summary>
        /// Unlike most other spell buttons, this one applies the reply through OnServerUpdate
        /// instead of only printing it.
        /// </summary>
        public void CastSpellIncreaseRadius()
        {
            Services.devMode.CastSpell(SpellType.ACTIVATION_RADIUS)
                .OnSuccess(delegate(FUpdate u) { u.OnServerUpdate(); });
        }

        public void CastSpellStopField()
        {
            Services.devMode.CastSpell(SpellType.STOP_FIELD)
                .OnSuccess(delegate(FUpdate result) { FadeNotification.Show("Result: " + result); });
        }

        /// <summary>
        /// With charges left, no request is sent and the panel closes so the player can long tap
        /// the map. Only at zero charges is a SCOUT spell cast; its reply is applied and a failure
        /// is shown as an error.
        /// </summary>
        public void CastSpellScout()
        {
            if (UserProfile.avaUpdate.scoutChargesLeft > 0)
            {
                FadeNotification.Show("Proceed to long tap on the map...");
                Hide();
            }
            else
            {
                Services.devMode.CastSpell(SpellType.SCOUT)
                    .OnSuccess(delegate(FUpdate u) { u.OnServerUpdate(); })
                    .OnFail(FadeNotification.ShowError);
            }
        }

        public void CastSpellPauseStadium()
        {
            Services.devMode.CastSpell(SpellType.PROTECT_ARENA)
                .OnSuccess(delegate(FUpdate result) { FadeNotification.Show("Result: " + result); });
        }

        public void CastSpellCreatePortal()
        {
            Services.devMode.CastSpell(SpellType.CREATE_PORTAL)
                .OnSuccess(delegate(FUpdate result) { FadeNotification.Show("Result: " + result); });
        }

        public void CastSpellArmageddon()
        {
            Services.devMode.CastSpell(SpellType.ARMAGEDDON)
                .OnSuccess(delegate(FUpdate result) { FadeNotification.Show("Result: " + result); });
        }

        public void CastDoubleDrop()
        {
            Services.devMode.CastSpell(SpellType.DOUBLE_DROP)
                .OnSuccess(delegate(FUpdate result) { FadeNotification.Show("Result: " + result); });
        }

        public void CastSlug()
        {
            Services.devMode.CastSpell(SpellType.SLUG_PLAYERS)
                .OnSuccess(delegate(FUpdate result) { FadeNotification.Show("Result: " + result); });
        }

        /// <summary>
        /// Both the event handler and Start come here; three charges gives the label "Scout (3)".
        /// </summary>
        public void OnUpdateAvatar(FAvaUpdate avatar)
        {
            scoutText.text = string.Format("Scout ({0})", avatar.scoutChargesLeft);
        }

        /// <summary>
        /// Egg types that DebugAddEgg picks from; adding an entry widens the random choice with no
        /// other change.
        /// </summary>
        private static readonly List<ItemType> Eggs = new List<ItemType>
        {
            ItemType.EGG_KM_2,
            ItemType.EGG_KM_5,
            ItemType.EGG_KM_10,
        };

        /// <summary>
        /// The amounts are fixed in the calls: 30000 dust here, 1000 experience, 1000 coins and
        /// 1000 candies below.
        /// </summary>
        public void DebugAddDust()
        {
            Services.devMode.AddDust(30000)
                .OnSuccess(HandleUpdate);
        }

        public void DebugAddExp()
        {
            Services.devMode.AddExp(1000)
                .OnSuccess(delegate(FUpdate u) { u.OnServerUpdate(); });
        }

        /// <summary>
        /// Calls LevelUp with 1 rather than AddExp, so it raises the level by one.
        /// </summary>
        public void DebugAddExp2()
        {
            Services.devMode.LevelUp(1)
                .OnSuccess(delegate(FUpdate u) { u.OnServerUpdate(); });
        }

        public void DebugAddCoins()
        {
            Services.devMode.AddCoins(1000)
                .OnSuccess(HandleUpdate);
        }

        public void DebugAddCandies()
        {
            Services.devMode.AddCandies(1000)
                .OnSuccess(HandleUpdate);
        }

        /// <summary>
        /// Reports the granted creature by its display name; nothing else is done with the returned
        /// creature here.
        /// </summary>
        public void DebugAddCreature()
        {
            Services.devMode.AddRandomCreature()
                .OnSuccess(delegate(FUserCreature update) { FadeNotification.ShowQuick("Done: " + update.GetDisplayName()); });
        }

        /// <summary>
        /// This call and the ones in DebugAddExistingCreatures, DebugAddEvents,
        /// SendPushNotification and KillCreature attach no callbacks, so this panel never reacts to
        /// their replies or failures.
        /// </summary>
        public void DebugAddAllCreatures()
        {
            Services.devMode.AddAllCreatures();
        }

        public void DebugAddExistingCreatures()
        {
            Services.devMode.AddExistingCreatures();
        }

        public void DebugAddEgg()
        {
            // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
            // Eggs.Count - 1, here 0, 1 or 2.
            Services.devMode.AddRandomEgg(Eggs[Random.Range(0, Eggs.Count)])
                .OnSuccess(HandleUpdate);
        }

        public void DebugAddLure()
        {
            Services.devMode.AddLure()
                .OnSuccess(HandleUpdate);
        }

        public void DebugAddRecipe()
        {
            Services.devMode.AddRecipes()
                .OnSuccess(HandleUpdate);
        }

        public void DebugAddRune()
        {
            Services.devMode.AddRunes()
                .OnSuccess(HandleUpdate);
        }

        public void DebugAddFood()
        {
            Services.devMode.AddFood()
                .OnSuccess(HandleUpdate);
        }

        public void DebugChangeDailyQuest()
        {
            // The reply may be null, so Handle runs only when a quest update came back.
            Services.devMode.ChangeDailyQuest()
                .OnSuccess(delegate(FQuestUpdate u) {
                    if (u != null)
                    {
                        u.Handle();
                    }
                });
        }

        public void DebugOpenWeeklyQuestFragment()
        {
            // On success the notification shows the opened fragment number; a failure goes to
            // FadeNotification.ShowError.
            Services.devMode.OpenMapFragment()
                .OnSuccess(delegate(FWeeklyQuestFragment u) { FadeNotification.Show("Open map fragment: " + u.fragmentNumber); })
                .OnFail(FadeNotification.ShowError);
        }

        public void DebugAddEvents()
        {
            Services.devMode.AddAllLogEvents();
        }

        /// <summary>
        /// Shared success handler for grants that return an FAvaUpdate. It applies the update
        /// through Handle and then shows a short "Done".
        /// </summary>
        private void HandleUpdate(FAvaUpdate update)
        {
            update.Handle();
            FadeNotification.ShowQuick("Done");
        }

        public void SendPushNotification()
        {
            Services.devMode.SendPushNotification(1000);
        }

        public void KillCreature()
        {
            Services.devMode.DamageCreature(null, 100000);
        }
    }
}
