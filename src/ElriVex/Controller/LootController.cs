/*
 * Shows loot rewards as a stack of rows under container, each cloned from lootItemTmpl and filled
 * by LootItemSlot from a LootItemViewData that buildViewData picks by loot subtype. Loot can be
 * shown at once through ShowLootResult or AddUIitemOnDropClick. It can also be collected in
 * groupedLoot by ShowGroupedDelayedLootResult and shown later by DoShowDelayed; in both paths the
 * bag cache is updated immediately. Update runs two idle timers that are reset whenever a row is
 * added: one hides the first row at a steady pace, and the other hides every row after a longer
 * pause. After each change, UpdateTransparent fades rows by their height.
 */
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.UI;
using Gen;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class LootController : MonoBehaviour
    {                
        /// <summary>
        /// Template cloned for each row; it must carry a LootItemSlot, since AddUIitem and Update
        /// fetch that component.
        /// </summary>
        public GameObject lootItemTmpl;
        public GameObject container;

        /// <summary>
        /// Seconds without a new row between starts of hiding the first child row.
        /// </summary>
        public float itemViewLifeTime = 0.2f;
        /// <summary>
        /// Rows whose y position is below transparentStartY fade linearly and reach zero alpha
        /// transparentRange units lower; see UpdateTransparent.
        /// </summary>
        public float transparentStartY = 750;
        public float transparentRange = 600;
        /// <summary>
        /// Seconds since the last added row after which all rows are hidden together.
        /// </summary>
        public float hideAllDelay = 3;
        /// <summary>
        /// Reset by AddUIitem, by each single-row hide and by the hide-all step; it drives the
        /// one-at-a-time hiding.
        /// </summary>
        private float _unchangedTime = 0;
        /// <summary>
        /// Reset only by AddUIitem and by the hide-all step, so it keeps growing across single-row
        /// hides.
        /// </summary>
        private float _unchangedTotalTime = 0;
        
        protected void Update()
        {
            // Timers advance only while rows exist, so an empty stack leaves them frozen.
            if (container.transform.childCount > 0)
            {
                _unchangedTime += Time.deltaTime;
                _unchangedTotalTime += Time.deltaTime;
                // Example with the defaults: three seconds after the last row was added, every
                // remaining row starts its hide animation, even if single hides were still pacing
                // through them.
                if (_unchangedTotalTime > hideAllDelay)
                {
                    // Rows are destroyed only after their hide animation ends, since Hide yields
                    // before destroying, so childCount stays stable while this loop starts the
                    // coroutines.
                    for (var i = 0; i < container.transform.childCount; i++)
                    {
                        StartCoroutine(container.transform.GetChild(i).GetComponent<LootItemSlot>().Hide(UpdateTransparent));
                    }
                    _unchangedTotalTime = 0;
                    _unchangedTime = 0;
                }
                else if (_unchangedTime > itemViewLifeTime)
                {
                    // UpdateTransparent is passed in so that alpha is recomputed on each frame of
                    // the hide animation.
                    StartCoroutine(container.transform.GetChild(0).GetComponent<LootItemSlot>().Hide(UpdateTransparent));
                    _unchangedTime = 0;
                }
            }
        }

        /// <summary>
        /// Loot gathered by ShowGroupedDelayedLootResult and waiting for DoShowDelayed; null means
        /// nothing is pending.
        /// </summary>
        internal FLoot groupedLoot;

        /// <summary>
        /// Turns pending grouped loot into rows and clears groupedLoot so it is shown only once,
        /// then refreshes the fading; MainMenuDialog.OnHide calls it. Does nothing when nothing is
        /// pending.
        /// </summary>
        public void DoShowDelayed()
        {
            if (groupedLoot == null)
            {
                return;
            }
            foreach (var lootItem in groupedLoot.lootList)
            {
                AddUIitem(lootItem);
            }
            groupedLoot = null;
            UpdateTransparent();
        }

        private void OnEnable()
        {
            // On re-enable, destroys leftover rows at once, without the hide animation, if the
            // total idle timer is already past hideAllDelay; Destroy takes effect later in the
            // frame, so the index loop still visits every child.
            if (container.transform.childCount > 0 && _unchangedTotalTime > hideAllDelay)
            {
                for (var i = 0; i < container.transform.childCount; i++)
                {
                    Destroy(container.transform.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// Defers display: the first call stores the loot, and later calls merge into it through
        /// AddLoot and getGroupedLoot.
        /// </summary>
        public void ShowGroupedDelayedLootResult(FLoot loot)
        {
            if (groupedLoot == null)
            {
                groupedLoot = loot;
            }
            else
            {
                groupedLoot.AddLoot(loot);
                groupedLoot = groupedLoot.getGroupedLoot();
            }
            // Only the passed loot is applied to the bag cache, so each batch is counted once even
            // though display is merged.
            Cache.Bag.ApplyToCache(loot);
        }

        /// <summary>
        /// Displays every entry at once and shows a candy notification when an entry is buddy
        /// candy, then applies the loot to the bag cache.
        /// </summary>
        public void ShowLootResult(FLoot loot)
        {
            foreach (var lootItem in loot.lootList)
            {
                AddUIitem(lootItem);
            }
            UpdateTransparent();

            //CandieNotification
            CreatureType? candyType = GetBuddyCandiesType(loot);
            if (candyType != null)
            {
                CandieNotification.Show(candyType.GetValueOrDefault(),2.5f,3.5f);
            }

            Cache.Bag.ApplyToCache(loot);
        }

        /// <summary>
        /// Returns the type of the first candy entry marked fromBuddy, or null when there is none;
        /// later buddy candies are ignored.
        /// </summary>
        public CreatureType? GetBuddyCandiesType(FLoot loot)
        {
            foreach (var lootItem in loot.lootList)
            {
                if (lootItem is FLootItemCandy)
                {
                    FLootItemCandy candyLoot = (FLootItemCandy)lootItem;
                    if (candyLoot.fromBuddy)
                    {
                        return candyLoot.candyType;
                    } 
                }
            }
            return null;
        }

        public void AddUIitemOnDropClick(FBaseLootItem lootItem)
        {
            AddUIitem(lootItem);
            UpdateTransparent();
        }

        /// <summary>
        /// Returns null and adds nothing when the quantity is zero or this object is inactive.
        /// Otherwise both idle timers are reset, so the stack stays up for a fresh period after
        /// each new row.
        /// </summary>
        public GameObject AddUIitem(FBaseLootItem lootItem)
        {
            if (lootItem.qty == 0 || !gameObject.activeSelf)
            {
                return null;
            }

            _unchangedTime = 0;
            _unchangedTotalTime = 0;
            return AddUIitem(buildViewData(lootItem));
        }

        /// <summary>
        /// Display data for one row. The string constructor leaves qty at 0 and uses the text as
        /// given; the int constructor adds a plus sign, so qty 5 gives qtyStr "+5".
        /// </summary>
        public class LootItemViewData
        {
            public readonly string title;
            public readonly int qty;
            public readonly string qtyStr;
            public readonly FBaseLootItem item;
            public readonly bool isStreak;

            public LootItemViewData(string title, string qty, FBaseLootItem item, bool isStreak)
            {
                this.title = title;
                this.qtyStr = qty;
                this.item = item;
                this.isStreak = isStreak;
            }

            public LootItemViewData(string title, int qty, FBaseLootItem item, bool isStreak)
            {
                this.title = title;
                this.qty = qty;
                this.qtyStr = "+" + qty;
                this.item = item;
                this.isStreak = isStreak;
            }
        }

        /// <summary>
        /// Maps a loot subtype to its row text. Only item and dust entries pass their streak flag;
        /// the others are shown without streak. Returns null for any subtype not listed.
        /// </summary>
        public static LootItemViewData buildViewData(FBaseLootItem lootItem)
        {
            if (lootItem is FLootItemItem)
            {
                var itemLoot = (FLootItemItem)lootItem;
                return new LootItemViewData(LocalizedTitles.Item(itemLoot.item), itemLoot.qty, itemLoot, itemLoot.isStreak);
            }
            if (lootItem is FLootItemArtifact)
            {
                var artifactLoot = (FLootItemArtifact)lootItem;
                return new LootItemViewData(LocalizedTitles.Artifact(artifactLoot.artifact), artifactLoot.qty, artifactLoot, false);
            }
            if (lootItem is FLootItemBuff)
            {
                var buffLoot = (FLootItemBuff)lootItem;
                return new LootItemViewData(LocalizedTitles.Buff(buffLoot.buff.type), buffLoot.qty, buffLoot, false);
            }
            if (lootItem is FLootItemInstantUseItem)
            {
                var instantUseLoot = (FLootItemInstantUseItem)lootItem;
                // Instant-use quantity is rendered as a duration through TimeSpanEx and shown with
                // a minus sign via the string constructor, so qty stays 0 for this row.
                return new LootItemViewData(LocalizedTitles.InstantUseItem(instantUseLoot.item, TimeSpanEx.ToUserString(instantUseLoot.qty)), "-" + TimeSpanEx.ToUserString(instantUseLoot.qty), instantUseLoot, false);
            }
            if (lootItem is FLootItemDust)
            {
                var dustLoot = (FLootItemDust)lootItem;
                return new LootItemViewData(LocalizationManager.GetLocalizedValue("key.loot.result.dust"), dustLoot.qty, dustLoot, dustLoot.isStreak);
            }            
            if (lootItem is FLootItemExp)
            {
                var expLoot = (FLootItemExp)lootItem;
                return new LootItemViewData(LocalizationManager.GetLocalizedValue("key.loot.result.exp"), expLoot.qty, expLoot, false);
            }
            if (lootItem is FLootItemCoins)
            {
                var coinsLoot = (FLootItemCoins)lootItem;
                return new LootItemViewData(LocalizationManager.GetLocalizedValue("key.loot.result.coin"), coinsLoot.qty, coinsLoot, false);
            }
            if (lootItem is FLootItemCandy)
            {
                var candyLoot = (FLootItemCandy)lootItem;
                return new LootItemViewData(LocalizationManager.GetLocalizedValue("key.loot.result.candy"), candyLoot.qty, candyLoot, false);
            }
            if (lootItem is FLootItemRecipe)
            {
                var recipeLoot = (FLootItemRecipe)lootItem;
                return new LootItemViewData(LocalizedTitles.Recipe(recipeLoot.recipe), recipeLoot.qty, recipeLoot, false);
            }
            return null;
        }

        /// <summary>
        /// Clones the template under container and fills it, then activates it, which starts the
        /// show animation in LootItemSlot.OnEnable.
        /// </summary>
        GameObject AddUIitem(LootItemViewData viewData)
        {
            GameObject itemView = Instantiate(lootItemTmpl);
            itemView.SetParent(container);

            itemView.GetComponent<LootItemSlot>().SetData(viewData);

            itemView.SetActive(true);

            return itemView;
        }

        /// <summary>
        /// Alpha for each row is 1 at or above transparentStartY; below it, alpha is 1 minus the
        /// distance below divided by transparentRange, clamped at 0. With the defaults 750 and 600,
        /// a row at y 450 gets 1 - 300/600 = 0.5, and a row at y 100 gets a negative value that is
        /// clamped to 0.
        /// </summary>
        private void UpdateTransparent()
        {
            for (var i = 0; i < container.transform.childCount; i++)
            {
                Transform child = container.transform.GetChild(i);
                float alpha = 1f;
                if (child.position.y < transparentStartY)
                {
                    alpha = 1f - (transparentStartY - child.position.y) / transparentRange;
                    if (alpha < 0)
                    {
                        alpha = 0;
                    }
                }

                // Alpha is set on every CanvasRenderer in the row, so icon, text and backgrounds
                // fade together.
                foreach (CanvasRenderer canvasRenderer in child.gameObject.GetComponentsInChildren<CanvasRenderer>())
                {
                    canvasRenderer.SetAlpha(alpha);
                }
            }
        }
    }
}
