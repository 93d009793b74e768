/*
 * Keeps the full creature list in _creatures and redraws the grid from it in Refresh, which
 * filters, sorts by the saved index and makes one tile per creature. Show stores a caller's
 * filter, click handlers, marks and sort tag, then redraws. The list is replaced through
 * UpdateCreaturesList when the creature cache answers, changed one creature at a time through
 * UpdateData, and shrinks after a confirmed Transfer. Each change ends in a full redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Component.Widget;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using Service;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ElriVex.Controller
{
    /// <summary>
    /// The player's creatures as tiles, filtered for the caller and sorted in the order last chosen
    /// under the caller's tag. Shown inside the storage and the heal picker; refreshed from the
    /// creature cache each time it becomes visible.
    /// </summary>
    public class CreaturePanel : TabPanel
    {
        /// <summary>
        /// Each tag becomes part of the saved sort key, so screens that pass different tags keep
        /// separate sort orders.
        /// </summary>
        public const string CREATURE_LIST_SORT_PERSIST_TAG_MONSTRUM = "monstrum";
        public const string CREATURE_LIST_SORT_PERSIST_TAG_BUDDY_SELECT = "buddy_select";
        public const string CREATURE_LIST_SORT_PERSIST_TAG_REMASTER_CREATURE = "remaster_creature";
        public const string CREATURE_LIST_SORT_PERSIST_TAG_ENCOUNTER_DEFENDER = "encounter_defender";
        public const string CREATURE_LIST_SORT_PERSIST_TAG_USE_ITEM = "use_item";
        public const string CREATURE_LIST_SORT_PERSIST_TAG_WIZARDS_BATTLE = "wizards_battle";
        public const string CREATURE_LIST_SORT_PERSIST_TAG_TRANSFER_FROM_CATCH_SCREEN = "transfer_from_catch_screen";

        /// <summary>
        /// The sort orders in the order the sort button steps through them; the index is what a tag
        /// keeps.
        /// </summary>
        private static readonly string[] SortNames = {"cp", "hp", "name"};
        /// <summary>
        /// Index-aligned with SortNames. The orders are: cp highest first, hp divided by totalHp
        /// lowest first, and display name in current-culture order. A new order needs an entry at
        /// the same index in both arrays.
        /// </summary>
        private static readonly Func<IEnumerable<FUserCreature>, IEnumerable<FUserCreature>>[] Sorts =
        {
            list => list.OrderByDescending(c => c.cp),
            list => list.OrderBy(c => c.hp / c.totalHp),
            list => list.OrderBy(c => c.GetDisplayName(), StringComparer.CurrentCulture),
        };

        public GameObject grid;
        public Text sortLabel;
        public GameObject remasterTitle;
        public HealSelectionTitle healTitle;
        public GameObject transferButton;

        /// <summary>
        /// Holds every creature. The filter is applied only while drawing, so the tab counter
        /// counts all of them.
        /// </summary>
        private List<FUserCreature> _creatures = new List<FUserCreature>();
        private Func<FUserCreature, bool> _filter = creature => true;
        private Action<CreatureTileController> _onCreatureClick;
        private Action<CreatureTileController> _onHealDialogClose;
        private List<string> _markedIds;
        private bool _tileBattleMode;
        private bool _showBorder;
        private bool _transferEnabled;
        /// <summary>
        /// Points at the index saved under the current tag. SortOf("monstrum") uses the key
        /// CreaturePanel.sort.monstrum, and 0 is the index of the cp order.
        /// </summary>
        private SavableValue<int> _sort = SortOf("");

        private static SavableValue<int> SortOf(string tag)
        {
            return new SavableValue<int>("CreaturePanel.sort." + tag, 0);
        }

        public void Show(Action<CreatureTileController> onCreatureClick, string sortOrderStorageTag)
        {
            // Gives plain tiles: every creature shown, nothing marked, no heal callback and
            // transfer off.
            Show(creature => true, onCreatureClick, null, null, false, false, false, sortOrderStorageTag);
        }

        /// <param name="markedIds">Tiles of these creatures carry a tick; may be null.</param>
        /// <param name="onHealDialogClose">Called after a tile's heal dialog closes; may be null.</param>
        public void Show(Func<FUserCreature, bool> filter, Action<CreatureTileController> onCreatureClick,
            Action<CreatureTileController> onHealDialogClose, List<string> markedIds, bool tileBattleMode,
            bool showBorder, bool transferEnabled, string sortOrderStorageTag)
        {
            _filter = filter;
            _onCreatureClick = onCreatureClick;
            _onHealDialogClose = onHealDialogClose;
            _markedIds = markedIds;
            _tileBattleMode = tileBattleMode;
            _showBorder = showBorder;
            _sort = SortOf(sortOrderStorageTag);
            // Both headers are hidden on every Show. Callers that need one call SetupRemasterTitle
            // or SetupHealTitle afterwards.
            remasterTitle.SetActive(false);
            HideHealTitle();
            SetTransferEnabled(transferEnabled);
            Show();
            // Draws the list already held with the new settings at once. Any cache update started
            // in OnEnable redraws again when it answers.
            Refresh();
        }

        protected void OnEnable()
        {
            UpdateData();
        }

        public void UpdateCreaturesList(FUserCreaturesList data)
        {
            // The list is copied, so removals and replacements here leave data.userCreatures
            // unchanged.
            _creatures = new List<FUserCreature>(data.userCreatures);
            Refresh();
        }

        /// <summary>
        /// Re-reads the list from the creature cache and the server.
        /// </summary>
        public void UpdateData()
        {
            Cache.UserCreatures.Update(UpdateCreaturesList);
        }

        /// <summary>
        /// Puts the powered-up or evolved creature in place of the one with its id.
        /// </summary>
        public void UpdateData(FUserCreatureUpdate update)
        {
            // An id that is not in the list is ignored and nothing is redrawn. Only the first
            // match is replaced.
            var index = _creatures.FindIndex(c => c.id == update.creature.id);
            if (index >= 0)
            {
                _creatures[index] = update.creature;
                Refresh();
            }
        }

        /// <summary>
        /// In transfer mode a tap selects a tile instead of calling the caller, and the transfer
        /// button converts the selected creatures to candies.
        /// </summary>
        public void SetTransferEnabled(bool enabled)
        {
            // Show sets this on every call, so transfer mode left on by one caller does not carry
            // over to the next.
            _transferEnabled = enabled;
            transferButton.SetActive(enabled);
        }

        public void SetupRemasterTitle()
        {
            remasterTitle.SetActive(true);
        }

        public void SetupHealTitle(ItemType type, int count)
        {
            healTitle.title.text = LocalizedTitles.Item(type);
            healTitle.itemImg.texture = Prefabs.sprites.GetItemByName(type);
            healTitle.quantity.text = count.ToString();
            healTitle.gameObject.SetActive(true);
        }

        public void HideHealTitle()
        {
            healTitle.gameObject.SetActive(false);
        }

        public void OnSortClick()
        {
            // Steps through cp, hp, name and back to cp: from 2 (name), 3 % 3 gives 0 (cp). The
            // new index is stored under the current tag.
            _sort.Value = (_sort.Value + 1) % Sorts.Length;
            Refresh();
        }

        public void Transfer()
        {
            // Only tiles now in the grid count, so creatures hidden by the filter are never
            // transferred.
            var ids = grid.GetComponentsInChildren<CreatureTileController>().Where(t => t.IsSelected()).Select(t => t.GetId()).ToList();
            if (ids.Count == 0)
            {
                return;
            }
            // The server is called only after the player confirms. On success the server update is
            // applied, the ids are removed from both the cache and the local list, and the grid is
            // redrawn. A failure shows as an error notification.
            ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.doYouWantToTransfer", ids.Count), () =>
                Services.userCreature.ConvertCreaturesToCandies(ids, true).OnSuccess(update =>
                {
                    update.OnServerUpdate();
                    Cache.UserCreatures.RemoveCreature(ids);
                    _creatures.RemoveAll(c => ids.Contains(c.id));
                    Refresh();
                }).OnFail(FadeNotification.ShowError));
        }

        private void Refresh()
        {
            // Clamping keeps an out-of-range saved index usable: a stored 5 draws with 2, the name
            // order, and -1 draws with 0.
            var sort = Mathf.Clamp(_sort.Value, 0, Sorts.Length - 1);
            sortLabel.text = LocalizationManager.GetLocalizedValue("key.storage.sort." + SortNames[sort]);
            if (IsTab())
            {
                _title.UpdateCounter(_creatures.Count.ToString());
            }
            // Tiles are rebuilt from scratch on each refresh rather than updated in place.
            grid.ClearChildren();
            foreach (var creature in Sorts[sort](_creatures.Where(_filter)))
            {
                AddTile(creature);
            }
        }

        private void AddTile(FUserCreature creature)
        {
            var tileObject = Instantiate((GameObject) Prefabs.ui.items.creatureTile);
            tileObject.SetParent(grid);
            tileObject.SetActive(true);
            var tile = tileObject.GetComponent<CreatureTileController>();
            tile.Configure(_tileBattleMode, _showBorder);
            tile.SetModel(creature);
            // Only one mark shows, in this priority: a tick for marked ids, then library defender,
            // then arena defender.
            if (_markedIds != null && _markedIds.Contains(creature.id))
            {
                tile.MarkTileWithTick(true);
            }
            else if (creature.isLibraryDefender)
            {
                tile.MarkTileAsLibraryDefender(true);
            }
            else
            {
                tile.MarkTileAsArenaDefender(creature.isArenaDefender);
            }
            tile.Listener.onClick.AddListener(() => OnTileClick(tile));
            // A close callback from the caller replaces the tile's own refresh, so that callback
            // must update the tile itself if it needs to.
            tile.healBtn.onClick.AddListener(() => UsePotionPanel.ShowUsePotionDialog(tile.UserCreature, gameObject, () =>
            {
                if (_onHealDialogClose != null)
                {
                    _onHealDialogClose(tile);
                }
                else
                {
                    tile.Refresh();
                }
            }));
        }

        private void OnTileClick(CreatureTileController tile)
        {
            // Outside transfer mode, the caller's handler decides what a tap does. In transfer
            // mode a tap only toggles selection, and a creature that cannot become candies shows
            // an error instead.
            if (!_transferEnabled)
            {
                _onCreatureClick(tile);
            }
            else if (tile.UserCreature.CanBeConvertedToCandies())
            {
                tile.ToggleSelected();
            }
            else
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.cantTransferCreature"));
            }
        }
    }
}
