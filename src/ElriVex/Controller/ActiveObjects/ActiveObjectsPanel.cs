/*
 * Dialog listing the player's active objects: library progress toward a creature remaster, arena
 * counts, collectable tribute and one row per arena. Enabling it calls Refresh, which sends the
 * server the local UTC offset in seconds; OnServerUpdate stores the reply in
 * UserProfile.activeObjects and rebuilds every widget from it. Countdown timers call Refresh when
 * they expire, so the panel re-polls on its own. CollectTribute and RemasterCreature check the
 * stored reply before any request, and _canRemaster becomes true only when the library progress
 * timer runs out.
 */
using System;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using Util;
using ElriVex.Component.Widget;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller.ActiveObjects
{
    public class ActiveObjectsPanel : DialogBehaviour
    {
        public GameObject libraryDescr;
        public GameObject libraryDescrBlocked;
        public Text libraryTitle;
        public TextProgressTimer libraryTimer;
        public GameObject libraryTimerObj;
        public GameObject libraryTotalTimerObj;
        public TextProgressTimer libraryTotalTimer;
        public ActiveItemLostArena lostArena;
        public ActiveItemLiveArena liveArena;
        public GameObject arenaList;
        public Texture2D redLevelBg;
        public Texture2D blueLevelBg;
        public Texture2D grayLevelBg;
        public Text tributeDust;
        public Text tributeCoins;
        public GameObject remasterButton;
        public GameObject remasterTimer;
        public Text libraryCount;
        public Text libraryCross;
        public Text arenaCount;
        public Text arenaCross;
        public GameObject arenaDescription;
        public GameObject arenaResources;
        public Image libraryImage;
        public GameObject libraryQuantityObj;
        public InteractiveButton tributeButton;
        public Text tributeButtonText;
        public GameObject tributeTimerObj;
        public TextProgressTimer tributeButtonTimer;
        public Text loadingText;
        public GameObject topPanel;
        public GameObject scrollRect;

        /// <summary>
        /// True once the library progress timer has reached zero; reset on every server reply and
        /// after a finished remaster.
        /// </summary>
        private bool _canRemaster;

        /// <summary>
        /// White at 30% opacity, used to dim the library image while its cooldown runs.
        /// </summary>
        private static readonly Color Transparent = new Color(1f, 1f, 1f, 0.3f);

        private static readonly Color TextColorGray = 0xA1A1A1.IntToColor();

        private static readonly Color TextColorGreen = 0x2CBD30.IntToColor();
        
        /// <summary>
        /// Unity calls Start after the first OnEnable, so the loading state shows while the first
        /// request is pending; OnServerUpdate reverses these three calls.
        /// </summary>
        private void Start()
        {
            loadingText.gameObject.SetActive(true);
            topPanel.SetActive(false);
            scrollRect.SetActive(false);
        }

        protected void OnEnable()
        {
            Refresh();
        }

        private void Refresh()
        {
            // The tribute button stays disabled until a reply sets it again. The offset is
            // truncated to whole seconds, so UTC+3 sends 10800.
            tributeButton.interactable = false;
            Service.Services.player.GetActiveObjects((int) TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds)
                .OnSuccess(OnServerUpdate)
                .OnFail(FadeNotification.ShowError);
        }

        private void OnServerUpdate(FActiveObjectsUpdate update)
        {
            UserProfile.activeObjects = update;
            loadingText.gameObject.SetActive(false);
            topPanel.SetActive(true);
            scrollRect.SetActive(true);

            // Only the library timer below can enable remastering, so each reply starts with the
            // button hidden and the timer shown.
            _canRemaster = false;
            remasterButton.SetActive(_canRemaster);
            remasterTimer.SetActive(!_canRemaster);

            libraryCount.text = update.libraryQuantity.ToString();
            arenaCount.text = update.arenaQuantity.ToString();
            libraryCross.color = libraryCount.color = update.libraryQuantity > 0 ? GameObjectEx.ActiveText : GameObjectEx.InactiveText;
            arenaCross.color = arenaCount.color = update.arenaQuantity > 0 ? GameObjectEx.ActiveText : GameObjectEx.InactiveText;

            arenaDescription.SetActive(update.arenaQuantity == 0);
            arenaResources.SetActive(update.arenaQuantity > 0);

            libraryTitle.alignment = update.libraryQuantity == 0 ? TextAnchor.MiddleLeft : TextAnchor.LowerLeft;
            libraryTotalTimerObj.SetActive(update.libraryWaitCooldown > 0);
            libraryTimerObj.SetActive(update.libraryWaitCooldown == 0);
            // The plain description shows only with no libraries and no cooldown; during a
            // cooldown the blocked text replaces it.
            libraryDescr.SetActive(update.libraryQuantity == 0 && update.libraryWaitCooldown == 0);
            libraryDescrBlocked.SetActive(update.libraryWaitCooldown > 0);
            libraryImage.color = update.libraryWaitCooldown > 0 ? Transparent : Color.white;
            libraryQuantityObj.SetActive(update.libraryWaitCooldown == 0);

            if (update.libraryWaitCooldown > 0)
            {
                // Blocked library: the total timer counts down the cooldown and refreshes the
                // panel when it ends.
                libraryTotalTimer.Init(update.libraryWaitCooldown, update.libraryTotalCooldown, Refresh);
            }
            else
            {
                // Progress runs at libraryQuantity points per real second. Example: required 100,
                // points 40 and quantity 2 leave 60, reached after 30 s, with the fill starting at
                // 0.4. With quantity 0 the timer never moves, unless the points already meet the
                // requirement, in which case the callback fires on the next frame.
                libraryTimer.SetSpeed(update.libraryQuantity);
                libraryTimer.Init(update.libraryRequired - update.libraryPoints, update.libraryRequired, () =>
                {
                    _canRemaster = true;
                    remasterButton.SetActive(_canRemaster);
                    remasterTimer.SetActive(!_canRemaster);
                });
            }
            
            tributeDust.text = update.dust.ToString();
            tributeCoins.text = update.coins.ToString();
            // Tribute amounts turn green when the worn artifacts include
            // ARTIFACT_TAX_ALL_ARENAS_1, and gray otherwise.
            tributeCoins.color = tributeDust.color = UserProfile.avaUpdate.wearArtifacts.Contains(
                ArtifactName.ARTIFACT_TAX_ALL_ARENAS_1)
                ? TextColorGreen
                : TextColorGray;
            if (update.timeToNextTributeCollection > 0)
            {
                tributeButtonText.gameObject.SetActive(false);
                tributeTimerObj.SetActive(true);
                tributeButtonTimer.Init(update.timeToNextTributeCollection, update.tributeCooldown, Refresh);
            }
            else
            {
                tributeButtonText.gameObject.SetActive(true);
                tributeTimerObj.gameObject.SetActive(false);
            }
            // Enabled only when no collection timer runs and there is some dust or some coins;
            // this mirrors the checks in CollectTribute.
            tributeButton.interactable = !(update.timeToNextTributeCollection > 0 || (update.dust == 0 && update.coins == 0));

            // Rows are rebuilt from scratch on each reply; each is a copy of the lost or live
            // template and is activated only after it has been filled and parented.
            arenaList.ClearChildren();
            foreach (var activeObject in update.objectList)
            {
                ActiveItemLiveArena item;
                if (activeObject.lost)
                {
                    var lostItem = Instantiate(lostArena);
                    // Lost arenas count down timeLeft and refresh the panel when it ends.
                    lostItem.timer.Init(activeObject.timeLeft, Refresh);
                    item = lostItem;
                    // A lost arena at level 0 gets a faded level image and, below, an empty level
                    // text.
                    if (activeObject.level == 0)
                    {
                        item.levelImg.color = 0xFFFFFF.IntToColor(0x50);
                    }
                }
                else
                {
                    item = Instantiate(liveArena);
                }
                // Blue background for the BLUE alliance, red for any other alliance value, gray
                // when the alliance is null.
                item.levelImg.texture = activeObject.allianceType == AllianceType.BLUE
                    ? blueLevelBg
                    : activeObject.allianceType.HasValue ? redLevelBg : grayLevelBg;
                item.level.text = activeObject.level > 0 ? activeObject.level.ToString() : String.Empty;
                item.combinedName.text = CombinedName.ToUserString(activeObject.combinedName);
                item.creatureCp.text = "CP " + activeObject.creatureCp;
                item.creatureName.text = LocalizedTitles.Creature(activeObject.creatureAlias, activeObject.creatureName.ToString());
                item.creatureImg.texture = Main.Prefabs.creatures.GetIconByName(activeObject.creatureName);
                item.gameObject.SetParent(arenaList);
                if (activeObject.weaklyBonus > 0)
                {
                    item.weaklyBonusTxt.text = LocalizationManager.GetLocalizedValue("key.activeObjects.item.weaklyBonus", activeObject.weaklyBonus);
                    item.weaklyBonusTxt.gameObject.SetActive(true);
                }
                // Each row's listener captures its own arena id and coordinates.
                var localData = activeObject;
                item.GetComponent<Button>().onClick.AddListener(() => { OnArenaClick(localData.arenaId, localData.coords); });
                item.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Checks run in order: with no stored reply it returns silently, and a running timer or
        /// nothing to collect shows an error. Otherwise the server reply re-renders the panel
        /// before the loot is shown and the sound plays.
        /// </summary>
        public void CollectTribute()
        {
            if (UserProfile.activeObjects == null)
                return;

            if (UserProfile.activeObjects.timeToNextTributeCollection > 0)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.activeObjects.error.timer"));
                return;
            }

            if (UserProfile.activeObjects.dust == 0 && UserProfile.activeObjects.coins == 0)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.activeObjects.error.noMoney"));
                return;
            }
            
            
            Service.Services.player.CollectTribute((int) TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds)
                .OnSuccess((update) =>
                {
                    OnServerUpdate(update);
                    GameContext.i.lootController.ShowLootResult(update.loot);
                    SoundManager.PlaySound(SoundResources.coins_ringing);
                })
                .OnFail(FadeNotification.ShowError);
        }

        /// <summary>
        /// Asks the server to use the arena from the player's current location; on success the main
        /// menu and this dialog are hidden before the reply is applied.
        /// </summary>
        protected void OnArenaClick(string arenaId, GeoCoords coords)
        {
            Service.Services.map.TryUseBuilding(FClientRequest.CurrentLocation(),
                new FBuildingRequest(arenaId, coords, null))
                .OnSuccess(u =>
                {
                    WorldContext.i.MainMenu.HideSilent();
                    Hide();
                    u.OnServerUpdate();
                })
                .OnFail(FadeNotification.ShowError);
        }

        public void RemasterCreature()
        {
            // A library cooldown in the stored reply takes precedence over the not-ready error;
            // with no stored reply only the cooldown check is skipped.
            if (UserProfile.activeObjects != null && UserProfile.activeObjects.libraryWaitCooldown > 0)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.libraryBlocked"));
                return;
            }
            
            if (!_canRemaster)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.activeObjects.error.cannotRemaster"));
                return;
            }

            var storage = GameContext.i.Storage;
            // Storage lists every creature. Picking one opens a remaster panel inside the storage,
            // and when that finishes the flag is cleared, the storage is closed and the panel
            // re-polls.
            storage.Show(creature => true, selectedTile =>
            {
                var creature = selectedTile.UserCreature;
                var panel = Instantiate<GameObject>(Main.Prefabs.ui.remasterPanel);
                panel.SetParent(storage.gameObject);
                panel.GetComponent<RemasterPanel>().Show(creature, () =>
                {
                    _canRemaster = false;
                    storage.Hide();
                    Refresh();
                });
            }, CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_REMASTER_CREATURE);
            storage.GetCreaturePanel().SetupRemasterTitle();
        }

        protected override bool DeactivateWorld()
        {
            return true;
        }
    }
}
