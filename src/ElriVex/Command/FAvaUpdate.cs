/*
 * Applies a new avatar state from the server. It first compares the state with the previously
 * stored update, then stores itself in UserProfile with a timestamp. It then pushes the state to
 * the panels, avatar controller and effects, and finally dispatches AVATAR_UPDATE.
 */
using System;
using Gen;
using UnityEngine;
using Object = System.Object;
using ElriVex.Main;
using Util;

namespace ElriVex.Command
{
    public class FAvaUpdate : FAvaUpdateBase
    {
        /// <summary>
        /// A null dungeonId means the avatar is outside any dungeon.
        /// </summary>
        public Boolean InDungeon {
            get { return dungeonId != null; }
        }

        public override void Handle()
        {
            // These checks read the previous update, so they must run before it is replaced below.
            // The stored previous update is dereferenced, so it must already hold a value. Leaving
            // a dungeon on the server forces the client out too.
            if (UserProfile.avaUpdate.InDungeon && !InDungeon) {
                WorldContext.i.dungeonController.ForceLeaveDungeon();
            }

            // A previous level of 0 suppresses the level-up effect. For example, 0 to 5 plays
            // nothing, while 4 to 5 plays the effect and invalidates the shop config.
            bool isLevelUp = level > UserProfile.avaUpdate.level && UserProfile.avaUpdate.level > 0;
            if (isLevelUp) {
                SmartCoroutine.StartGlobal(WorldContext.i.avatarController.PlayLevelUp(UserProfile.avaUpdate.level, level));
                GameContext.i.ShopPanel.InvalidateShopConfig();
            }
            
            UserProfile.avaUpdate = this;
            UserProfile.avaUpdateTime = Time.realtimeSinceStartup;
            WorldContext.i.AvaSmallPanel.ServerUpdate(this);
            WorldContext.i.MainMenu.ServerUpdate(this);
            WorldContext.i.avatarController.SetSlug(slugLeftTime);
            WorldContext.i.avatarController.UpdateRadius(activationRadius, hasActiveBuff(BuffType.ACTIVATION_RADIUS_IMPROVE));
            WorldContext.i.avatarController.UpdateEffects(this);
            WorldContext.i.effectController.ShowActiveEffects();

            EventBus.AVATAR_UPDATE.Dispatch(this);
        }

        public bool hasActiveBuff(BuffType type)
        {
            // now is the time since UserProfile.avaUpdateTime, converted with Dhms.s, so it only
            // matches this instance once Handle has stored it. A buff counts when it has started
            // (timeToActivation <= now) and has not run out (timeLeft > now).
            long now = (long) ((Time.realtimeSinceStartup - UserProfile.avaUpdateTime) * Dhms.s);
            foreach (FBuff buff in buffs) {
                if (buff.buffType == type && buff.timeLeft > now && buff.timeToActivation <= now) {
                    return true;
                }
            }

            return false;
        }
    }
}
