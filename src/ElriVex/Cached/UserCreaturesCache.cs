/*
 * Keeps the client's cached list of the player's creatures in step with server events without
 * fetching it again. ReadFromServer loads the whole list, and the other public methods then edit
 * the cached FUserCreaturesList in place. Edits by id go through OnCacheEntryUpdate. It finds the
 * creature with GetCachedCreature and, if no entry has that id, logs a warning and calls
 * Update(null) instead of touching anything.
 */
using System;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.UI;
using Gen;
using Service;
using Util;

namespace ElriVex.Cached {
    public class UserCreaturesCache : AbstractCache<FUserCreaturesList> {
        override protected Async<FUserCreaturesList> ReadFromServer() {
            // A failed fetch is also reported to the player through FadeNotification.ShowError.
            return Services.userCreature.GetUserCreatures().OnFail(FadeNotification.ShowError);
        }

        public void MarkAsDefender(BuildingType buildingType, String creatureId) {
            // Building types other than ARENA and LIBRARY set no flag, but an id that is not
            // cached still reaches the fallback in OnCacheEntryUpdate.
            OnCacheEntryUpdate(creatureId, cr => {
                if (buildingType == BuildingType.ARENA) {
                    cr.isArenaDefender = true;
                } else if (buildingType == BuildingType.LIBRARY) {
                    cr.isArenaDefender = true;
                    cr.isLibraryDefender = true;
                }
            });
        }

        public void ApplyBattleItems(List<FFightItem> items) {
            // Each item subtracts its attackerDamageReceived from the matching attacker. A result
            // below zero becomes 0, and any other result is passed to M.Round with 2. For example,
            // hp 10 with damage 12.5 gives 0, and damage 3.4567 gives about 6.54. Each item whose
            // attacker is not cached triggers the fallback on its own.
            foreach (FFightItem item in items) {
                OnCacheEntryUpdate(item.attackerId, cr => {
                    cr.hp -= item.attackerDamageReceived;
                    cr.hp = cr.hp < 0 ? 0 : M.Round(cr.hp, 2);
                });
            }
        }

        public void AddNewCreature(FUserCreature creature) {
            // No id check is made here, so adding a creature whose id is already cached leaves two
            // entries, and lookups by id return the first one.
            GetCachedValue().userCreatures.Add(creature);
        }

        public void RemoveCreature(List<String> creatureIds) {
            // Every entry whose id appears in creatureIds is removed. Ids that are not in the
            // cache are ignored, and an empty list removes nothing.
            GetCachedValue().userCreatures.RemoveAll(creature => creatureIds.Contains(creature.id));
        }

        public void UpdateCreature(FUserCreature update) {
            // The cached object is replaced rather than having its fields copied, so the new
            // object ends up at the end of the list. Changing the list is possible here because
            // the lookup loop has already finished when the action runs.
            OnCacheEntryUpdate(update.id, cr => {
                GetCachedValue().userCreatures.Remove(cr);
                GetCachedValue().userCreatures.Add(update);
            });
        }

        public void SetHp(String creatureId, float currentHp) {
            OnCacheEntryUpdate(creatureId, cr => cr.hp = M.Round(currentHp, 2));
        }

        /// <summary>
        /// Runs action on the cached creature with this id, and never runs it when the id is
        /// missing.
        /// </summary>
        void OnCacheEntryUpdate(String creatureId, Action<FUserCreature> action) {
            FUserCreature cr = GetCachedCreature(creatureId);
            if (cr == null) {
                Log.Warn("UserCreature cache value error: " + creatureId);
                Update(null);
                return;
            }

            action(cr);
        }

        /// <summary>
        /// Scans the list in order and returns the first creature with a matching id, or null when
        /// none matches.
        /// </summary>
        FUserCreature GetCachedCreature(String creatureId) {
            foreach (FUserCreature creature in GetCachedValue().userCreatures) {
                if (creature.id == creatureId) {
                    return creature;
                }
            }

            return null;
        }
    }
}
